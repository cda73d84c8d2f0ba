/*
 * Drives one connection's traffic over a single SocketAsyncEventArgs. SendMessage queues outgoing
 * messages, and StartSend/ProcessSend send them one at a time, looping until the queue is empty.
 * Start/StartReceive post receives whose completions a subclass handles in ProcessReceive, which
 * can feed ProcessIncomingData to rebuild messages. _syncRoot together with the _isSending and
 * _isAlive flags keeps at most one send in flight and stops new work once Dispose has run. Errors
 * and failed socket results become disconnect notifications on the owning socket interface, which
 * also receives completed incoming messages.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

using Dratavo.Logging;

namespace Dratavo.SocketInterface
{
	public abstract class BaseChannelProcessor : IDisposable
	{
		#region Static Fields

		private static readonly LogCategory Logger = new LogCategory("Channel Processor") { Throttle = TimeSpan.FromSeconds(30) };

		protected static long StartTime = DateTime.UtcNow.Ticks;
		protected int MaxQueueSize = 2;

		/// <summary>
		/// Shared counter behind the default ID; Interlocked.Increment makes the first processor 1
		/// and keeps concurrent constructions from getting the same number.
		/// </summary>
		private static int _currentId = 0;

		#endregion

		#region Fields

		/// <summary>
		/// Hold the message being sent and the message being received across calls, so a partly
		/// sent or partly received message resumes where it stopped.
		/// </summary>
		protected Message _currentMessage;
		protected Message _incomingMessage;
		protected BaseSocketInterface _socketInterface;
		protected Socket _socket;
		protected ISocketEventArgsPool _socketEventArgsPool;
		protected SocketAsyncEventArgs _eventArgs;
		protected ConcurrentQueue<Message> _messageQueue;
		protected readonly object _syncRoot;

		private int _id;
		private readonly ChannelType _type;
		/// <summary>
		/// Start of this processor's region in the event args buffer, captured at construction;
		/// both outgoing writes and receives are positioned from here.
		/// </summary>
		private readonly int _writeOffset;

		/// <summary>
		/// _isSending marks a send in flight; _isAlive turns false once in Dispose, after which
		/// sends and receives refuse to start.
		/// </summary>
		protected volatile bool _isSending;
		protected volatile bool _isAlive;
		private readonly object _disposeLock = new object();

		#endregion

		#region Properties

		public int ID
		{
			get
			{
				return _id;
			}

			private set
			{
				_id = value;
			}
		}

		public SocketAsyncEventArgs EventArgs
		{
			get
			{
				return _eventArgs;
			}
		}

		#endregion

		#region Construction

		protected BaseChannelProcessor(BaseSocketInterface socketInterface, ISocketEventArgsPool socketEventArgsPool, SocketAsyncEventArgs e, ChannelType type, Socket socket)
		{
			_syncRoot = new object();
			_isAlive = true;

			// Every processor takes a new number, but a positive ClientID from the socket
			// interface replaces it, so processors of the same client share that ID.
			ID = Interlocked.Increment(ref _currentId);

			if (socketInterface.ClientID > 0)
			{
				ID = socketInterface.ClientID;
			}

			_type = type;

			// Update MaxQueueSize to be 20 for TCP connections or 40 for UDP connections
			MaxQueueSize = (type == ChannelType.Tcp) ? 20 : 40;

			_messageQueue = new ConcurrentQueue<Message>();
			_socketInterface = socketInterface;
			_socket = socket;
			_socketEventArgsPool = socketEventArgsPool;
			_eventArgs = e;
			_writeOffset = e.Offset;

			// Ties the event args back to this processor so completion handlers that get only the
			// event args can find it; Dispose clears it again.
			_eventArgs.UserToken = this;
		}

		#endregion

		#region Public Methods

		public void SendMessage(Message message)
		{
			// Fields are read into locals once, so a concurrent Dispose setting them to null
			// cannot cause a null reference between the check and the use.
			var messageQueue = _messageQueue;
			var eventArgs = _eventArgs;

			if (messageQueue == null || eventArgs == null)
			{
				return;
			}

			// Log whenever the message queue has too many pending messages so we can find out what is adding
			// these messages faster than the outgoing message queue works.
			if (MaxQueueSize > 0 && messageQueue.Count > MaxQueueSize)
			{
				int[] messageIds;

				try
				{
					messageIds = messageQueue.ToArray().Select(p => p.Header.MessageType).ToArray();
				}
				catch
				{
					// A failure while collecting the ids still lets the warning be logged, with an
					// empty list.
					messageIds = new int[0];
				}

				Logger.Warn("SendMessage: The outgoing message queue contains {MessageCount} messages on a {MessageChannel} channel. Messages queued: [{MessageIds}]",
					new
					{
						MessageChannel = _type,
						MessageCount = messageQueue.Count,
						MessageIds = messageIds,
					}
				);

				// Over the limit, the new message is dropped rather than queued. With a TCP limit
				// of 20, a call that finds 20 queued enqueues the 21st, and the next call finds 21
				// > 20 and drops its message. A limit of zero or less turns the check off.
				message.Dispose();
				return;
			}

			messageQueue.Enqueue(message);

			// If a send is already in flight, StartSend returns at once and the message is picked
			// up when ProcessSend restarts the loop.
			StartSend(eventArgs);
		}

		public void StartSend(SocketAsyncEventArgs e)
		{
			try
			{
				bool doCallback = false;

				lock (_syncRoot)
				{
					// Only one send may be outstanding on the shared event args; the flag is
					// tested and set inside the lock so two callers cannot both pass.
					if (_isSending || !_isAlive)
					{
						return;
					}

					// Can't send yet
					_isSending = true;

					Trace("StartSend: Sending");

					var messageQueue = _messageQueue;

					if (messageQueue == null)
					{
						return;
					}

					// BytesTransferred holds how much of the current message the last send wrote,
					// so a partly sent message resumes from there; a freshly dequeued message
					// starts at zero.
					var bytesWritten = e.BytesTransferred;
					var currentMessage = _currentMessage;

					if (currentMessage == null && messageQueue.TryDequeue(out currentMessage))
					{
						bytesWritten = 0;
						_currentMessage = currentMessage;
					}

					if (currentMessage == null)
					{
						//Nothing to do at the moment
						Trace("StartSend: Nothing to send");
						_isSending = false;
						return;
					}

					// The message copies its next chunk into the event args buffer at
					// _writeOffset, skipping the bytesWritten already sent.
					currentMessage.WriteOutgoingData(_writeOffset, e, bytesWritten);

					try
					{
						// SendAsync and SendToAsync return false when they completed
						// synchronously; then no completion event fires, so ProcessSend runs here,
						// after the lock is released.
						doCallback = (_type == ChannelType.Tcp) ? !_socket.SendAsync(e) : !_socket.SendToAsync(e);
					}
					catch (ObjectDisposedException)
					{
						return;
					}
				}

				if (doCallback)
				{
					ProcessSend(e);
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex);

				RaiseDisconnect(SocketDisconnectReason.ProcessingError);
			}
		}

		protected void RaiseDisconnect(SocketDisconnectReason reason)
		{
			var socketInterface = _socketInterface;

			if (socketInterface == null)
			{
				return;
			}

			socketInterface.RaiseDisconnect(reason);
		}

		protected void RaiseDisconnect(SocketError socketError)
		{
			var socketInterface = _socketInterface;

			if (socketInterface == null)
			{
				return;
			}

			socketInterface.RaiseDisconnect(socketError);
		}

		public void ProcessSend(SocketAsyncEventArgs e)
		{
			Trace("ProcessSend: Start");

			lock (_syncRoot)
			{
				if (!_isAlive || _socketInterface == null)
				{
					return;
				}
			}

			// A failed send reports the socket error as a disconnect and clears the send flag,
			// ending the send loop.
			if (e.SocketError != SocketError.Success)
			{
				RaiseDisconnect(e.SocketError);
				_isSending = false;
				return;
			}

			var currentMessage = _currentMessage;

			// IsSendComplete decides from the bytes just sent whether the whole message is out; if
			// not, _currentMessage stays and the next StartSend writes its remainder.
			if (currentMessage != null && currentMessage.IsSendComplete(e.BytesTransferred))
			{
				Trace("ProcessSend: Done");
				currentMessage.Dispose();
				_currentMessage = null;
			}

			Trace("ProcessSend: Next");
			lock (_syncRoot)
			{
				_isSending = false;
				// The flag is cleared and the next send started under the same lock; Monitor locks
				// are reentrant, so StartSend takes the lock again on this thread, and the chain
				// repeats until nothing is left to send.
				StartSend(e);
			}
		}

		public void Start()
		{
			StartReceive(_eventArgs);
		}

		public void StartReceive(SocketAsyncEventArgs e)
		{
			try
			{
				Trace("StartReceive : Start");
				bool doCallback = false;

				lock (_syncRoot)
				{
					if (!_isAlive)
					{
						return;
					}

					//set our buffer size
					e.SetBuffer(_writeOffset, SocketConstants.BufferSize);

					//Start Receiving
					try
					{
						// The window is reset to 1500 bytes at _writeOffset before every receive.
						// Unlike the send calls, ReceiveAsync and ReceiveFromAsync return true
						// while pending, so only a false result makes ProcessReceive run here.
						doCallback = (_type == ChannelType.Tcp) ? _socket.ReceiveAsync(e) : _socket.ReceiveFromAsync(e);
					}
					catch (ObjectDisposedException)
					{
						return;
					}
				}

				if (!doCallback)
				{
					ProcessReceive(e);
				}
			}
			catch (Exception ex)
			{
				var socketInterface = _socketInterface;

				if (socketInterface != null)
				{
					// InvalidOperationException is logged as a warning with the connection's
					// state, any other error as an error; both end in a disconnect unless the
					// processor has already dropped its socket interface.
					if (ex is InvalidOperationException)
					{
						var session = socketInterface.Session;
						var durationCreated = DateTime.UtcNow - socketInterface.DateCreated;

						Logger.Warn(ex, "Start Receive Failed, ClientID={ClientID}, SocketPtr={SocketPtr}, IsConnected={IsConnected}, IsAuthenticated={IsAuthenticated}, IsDisconnecting={IsDisconnecting}, IsHandshaken={IsHandshaken}, Session={Session}, DurationCreated={DurationCreated}, DateLastHandshake={DateLastHandshake}",
							new
							{
								ClientID = socketInterface.ClientID,
								IsConnected = socketInterface.IsConnected,
								IsAuthenticated = socketInterface.IsAuthenticated,
								IsDisconnecting = socketInterface.IsDisconnecting,
								IsHandshaken = socketInterface.IsHandshaken,
								Session = session != null,
								DurationCreated = (int)durationCreated.TotalSeconds,
								DateLastHandshake = socketInterface.DateLastHandshake,
							}
						);
					}
					else
					{
						Logger.Error(ex);
					}

					RaiseDisconnect(SocketDisconnectReason.ProcessingError);
				}
				else
				{
					Logger.Error(ex);
				}
			}
		}

		protected void ProcessIncomingData(SocketAsyncEventArgs e)
		{
			// Receives over 1024000 bytes throw, leaving the caller to handle the exception.
			if (e.BytesTransferred > Message.MaxMessageSize)
			{
				throw new Exception("ProcessIncomingData: " + e.BytesTransferred + " bytes received, exceeding max message size " + Message.MaxMessageSize + " bytes");
			}

			//move the bytes into our local buffer
			var bytes = new byte[e.BytesTransferred];
			// The received bytes are copied out so parsing no longer depends on the event args
			// buffer, which the next receive reuses.
			Buffer.BlockCopy(e.Buffer, e.Offset, bytes, 0, e.BytesTransferred);

			Trace("ProcessIncomingData: Buffer: " + e.Buffer.Length + ", ProcessedBytes: " + e.BytesTransferred + ", MessageLength: " + bytes.Length);

			//proc message
			int offset = 0;
			var currentMessage = _incomingMessage;

			// Each pass hands the remaining bytes to the current message, which reports how many
			// it consumed: header bytes first, then body bytes. If one receive holds the end of
			// one message and the start of the next, the first completes, is raised and disposed,
			// and the loop starts a new message for the leftover bytes; a message cut off at the
			// end stays in _incomingMessage for the next receive.
			while (offset < bytes.Length)
			{
				//check our message just in case (note we set this after complete processing so it's safe to do this check)
				if (currentMessage == null)
				{
					currentMessage = _incomingMessage = Message.FromIncoming();
				}

				//Get next bit of incoming data based on our current state (not loaded, header loaded, etc.)
				if (!currentMessage.Header.IsComplete)
				{
					offset += currentMessage.AddHeaderData(bytes, offset);
				}
				else
				{
					offset += currentMessage.AddIncomingData(bytes, offset);

					//First check to see if we processed an entire message
					if (currentMessage.IsReceiveComplete)
					{
						//Raise Received event
						var socketInterface = _socketInterface;

						if (socketInterface != null)
						{
							// The message is disposed right after this call returns, so handlers
							// must copy what they need before returning.
							socketInterface.RaiseMessageReceived(currentMessage);
						}

						//go ahead and dispose of this wsmessage cause we're done with it
						currentMessage.Dispose();
						_incomingMessage = currentMessage = null;
					}
				}
			}
		}

		#endregion

		public void Trace(string message)
		{
		}

		public void Disconnect()
		{
			RaiseDisconnect(SocketDisconnectReason.UserInitiated);
		}

		public abstract void ProcessReceive(SocketAsyncEventArgs e);

		public void Dispose()
		{
			// Waits up to 500 ms for the lock; if another thread holds it that long, this call
			// gives up without disposing anything.
			bool gotDisposeLock = Monitor.TryEnter(_disposeLock, 500);

			// We should could into here before _isAlive as been set to false, but in multithreaded situations
			// I could see this method being double entered somewhere. Even if this were the case, the code only runs once.
			if (!gotDisposeLock)
			{
				Logger.Warn("Disposing of BaseChannelProcessor with ID of {ProcessorId} took too long (exceeded 500ms)", null);
				return;
			}

			try
			{
				// Only the first call past the lock does the cleanup; later calls find _isAlive
				// false and return.
				if (!_isAlive)
				{
					return;
				}

				_isAlive = false;

				if (_currentMessage != null)
				{
					_currentMessage.Dispose();
					_currentMessage = null;
				}

				if (_incomingMessage != null)
				{
					_incomingMessage.Dispose();
					_incomingMessage = null;
				}

				if (_eventArgs != null)
				{
					// Release references before placing SocketAsyncEventArgs back into the pool
					_eventArgs.RemoteEndPoint = null;
					_eventArgs.UserToken = null;

					if (_socketEventArgsPool != null)
					{
						// Pooled event args go back for reuse; without a pool they are disposed
						// instead.
						_socketEventArgsPool.Return(_eventArgs);
					}
					else
					{
						_eventArgs.Dispose();
					}

					_eventArgs = null;
				}

				Message queuedMessage;
				while (_messageQueue.TryDequeue(out queuedMessage))
				{
					queuedMessage.Dispose();
				}

				// With these cleared, SendMessage and RaiseDisconnect return early for any call
				// that arrives after disposal.
				_socketInterface = null;
				_messageQueue = null;
			}
			finally
			{
				if (gotDisposeLock)
				{
					Monitor.Exit(_disposeLock);
				}
			}
		}
	}
}

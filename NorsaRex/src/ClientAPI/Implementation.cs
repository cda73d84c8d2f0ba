/*
 * Frames typed protobuf messages for a message transport and routes incoming frames to per-type
 * handlers. For outgoing messages, each Send/Queue overload writes a 4-byte MessageType tag,
 * appends the protobuf-net encoding of the payload, and passes the resulting byte array to the
 * shared socket field through either its SendMessage or its QueueMessage call. For incoming
 * messages, Dispatch(Message) splits the first data buffer into that tag and a body. The
 * stream-based Dispatch then deserializes the body into the type the tag names and calls the
 * matching virtual On handler. The handlers here do nothing, so a subclass overrides the ones it
 * needs, and socket must be assigned before anything is sent.
 */
namespace NorsaRex.ClientAPI
{
	using System;
	using System.IO;

	using ProtoBuf;
	using ProtoBuf.Meta;

	using NorsaRex.ClientAPI.ProtoMQ;

	/// <summary>
	/// Each message kind has four pieces, all keyed by the same MessageType member: one case in
	/// Dispatch, one virtual handler, and one Send/Queue pair. Adding a kind means adding all four.
	/// Without the case, its frames are silently dropped on receipt; without the pair, no code here
	/// can produce them.
	/// </summary>
	public class Implementation
	{
		/// <summary>
		/// Shared by every Send and Queue overload and used without a null check, so calling any of
		/// them while it is still null throws NullReferenceException. Receiving through Dispatch
		/// never touches it.
		/// </summary>
		public ProtoNetwork socket = null;

		/// <summary>
		/// A sealed override that defers to Object, so equality stays reference identity and
		/// subclasses cannot change it: two handler instances are equal only when they are the same
		/// object.
		/// </summary>
		public override sealed bool Equals(Object obj)
		{
			return base.Equals(obj);
		}
		/// <summary>
		/// Sealed alongside Equals so hash-based collections see the same identity behaviour for
		/// every subclass.
		/// </summary>
		public override sealed int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Receives the body already positioned after the tag, and the type value alone chooses
		/// which protobuf contract reads it. A tag that does not match the body's real type makes
		/// protobuf-net read the fields as if they belonged to the tagged type. A value with no
		/// case here matches nothing, so no handler runs and no error is raised. The Message is
		/// passed through so a handler can reply using its Address.
		/// </summary>
		public void Dispatch(Message message, Stream data, MessageType type)
		{
			switch(type)
			{
				case MessageType.Register:
				{
					// Deserialize reads to the end of the stream, which is exactly the end of the
					// frame, because the stream covers only the bytes after the tag.
					Register value = Serializer.Deserialize<Register>(data);
					OnRegister(message, value);
					break;
				}

				case MessageType.DebugMessage:
				{
					DebugMessage value = Serializer.Deserialize<DebugMessage>(data);
					OnDebugMessage(message, value);
					break;
				}

				// Disconnect frames are only decoded and handed on; nothing in this class reacts
				// to them, so any closing or cleanup belongs in an OnDisconnect override.
				case MessageType.Disconnect:
				{
					Disconnect value = Serializer.Deserialize<Disconnect>(data);
					OnDisconnect(message, value);
					break;
				}

				case MessageType.RequestEvent:
				{
					RequestEvent value = Serializer.Deserialize<RequestEvent>(data);
					OnRequestEvent(message, value);
					break;
				}

				case MessageType.SendCommand:
				{
					SendCommand value = Serializer.Deserialize<SendCommand>(data);
					OnSendCommand(message, value);
					break;
				}

				case MessageType.SendFileSystemEvent:
				{
					SendFileSystemEvent value = Serializer.Deserialize<SendFileSystemEvent>(data);
					OnSendFileSystemEvent(message, value);
					break;
				}

				case MessageType.SendAutoMatchEvent:
				{
					SendAutoMatchEvent value = Serializer.Deserialize<SendAutoMatchEvent>(data);
					OnSendAutoMatchEvent(message, value);
					break;
				}

				case MessageType.AutoMatchUserResponse:
				{
					AutoMatchUserResponse value = Serializer.Deserialize<AutoMatchUserResponse>(data);
					OnAutoMatchUserResponse(message, value);
					break;
				}

				case MessageType.SendGameFriendsList:
				{
					SendGameFriendsList value = Serializer.Deserialize<SendGameFriendsList>(data);
					OnSendGameFriendsList(message, value);
					break;
				}

				// An error reported by the peer takes the same path as any other kind: no
				// exception is thrown here, and only OnSendError is called with the decoded
				// payload.
				case MessageType.SendError:
				{
					SendError value = Serializer.Deserialize<SendError>(data);
					OnSendError(message, value);
					break;
				}

				case MessageType.SendUserCommand:
				{
					SendUserCommand value = Serializer.Deserialize<SendUserCommand>(data);
					OnSendUserCommand(message, value);
					break;
				}

				case MessageType.TriggerAutoMatchEvent:
				{
					TriggerAutoMatchEvent value = Serializer.Deserialize<TriggerAutoMatchEvent>(data);
					OnTriggerAutoMatchEvent(message, value);
					break;
				}

				case MessageType.TriggerEvent:
				{
					TriggerEvent value = Serializer.Deserialize<TriggerEvent>(data);
					OnTriggerEvent(message, value);
					break;
				}

				// Exceptions thrown by Deserialize on a malformed body, or by an overridden
				// handler, are not caught in this method and propagate to whoever called Dispatch.
				case MessageType.TriggerEventArray:
				{
					TriggerEventArray value = Serializer.Deserialize<TriggerEventArray>(data);
					OnTriggerEventArray(message, value);
					break;
				}

				case MessageType.TriggerSingleEvent:
				{
					TriggerSingleEvent value = Serializer.Deserialize<TriggerSingleEvent>(data);
					OnTriggerSingleEvent(message, value);
					break;
				}

				case MessageType.TriggerStringEvent:
				{
					TriggerStringEvent value = Serializer.Deserialize<TriggerStringEvent>(data);
					OnTriggerStringEvent(message, value);
					break;
				}

				case MessageType.TriggerStringArrayEvent:
				{
					TriggerStringArrayEvent value = Serializer.Deserialize<TriggerStringArrayEvent>(data);
					OnTriggerStringArrayEvent(message, value);
					break;
				}

				case MessageType.TriggerRectEvent:
				{
					TriggerRectEvent value = Serializer.Deserialize<TriggerRectEvent>(data);
					OnTriggerRectEvent(message, value);
					break;
				}

				case MessageType.TriggerFloatEvent:
				{
					TriggerFloatEvent value = Serializer.Deserialize<TriggerFloatEvent>(data);
					OnTriggerFloatEvent(message, value);
					break;
				}

				case MessageType.TriggerBoolEvent:
				{
					TriggerBoolEvent value = Serializer.Deserialize<TriggerBoolEvent>(data);
					OnTriggerBoolEvent(message, value);
					break;
				}

			}
		}

		/// <summary>
		/// Entry point for a received Message. Only Data[0] is read: its first four bytes become an
		/// Int32 tag via BitConverter in the machine's byte order, and the rest becomes the
		/// payload. For example, a 10-byte buffer gives a tag from bytes 0 to 3 and a 6-byte stream
		/// over bytes 4 to 9.
		/// </summary>
		public void Dispatch(Message message)
		{
			byte[] data = message.Data[0];
			// Frames too short to hold the tag are dropped without calling a handler or raising an
			// error. A buffer of exactly 4 bytes passes these checks and yields an empty payload
			// stream.
			if(data.Length == 0)
				return;
			if(data.Length < 4)
				return;
			// This MemoryStream constructor wraps the existing array rather than copying it. The
			// using block disposes the stream once the synchronous dispatch and handler call have
			// returned.
			using(MemoryStream stream = new MemoryStream(data, 4, data.Length - 4))
			{
				// The cast does not check that the number is a defined MessageType member;
				// undefined values reach the switch and match no case.
				Dispatch(message, stream, (MessageType)BitConverter.ToInt32(data, 0));
			}
		}
		/// <summary>
		/// Does nothing unless overridden. Each On method, this one included, is called from
		/// Dispatch with the Message the frame arrived in and the fully decoded payload.
		/// </summary>
		public virtual void OnRegister(Message message, Register register)
		{
		}
		/// <summary>
		/// Builds a frame laid out as a 4-byte tag followed by the protobuf body, so a body that
		/// serializes to N bytes gives an array N + 4 bytes long. When message is given, its
		/// Address is copied onto the new Message so the frame carries the same address as the
		/// message being answered; when it is omitted, the address argument is null.
		/// </summary>
		public void SendMessage(Register register, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				// The tag must be written before serializing, because Dispatch reads the first
				// four bytes as the type. BitConverter uses the platform byte order, so sender and
				// receiver must share that order for the tag to decode to the same value.
				stream.Write(BitConverter.GetBytes((int)MessageType.Register), 0, 4);
				Serializer.Serialize(stream, register);
				// ToArray returns the whole written buffer regardless of the stream's current
				// position, so the tag and body come out together.
				byte[] data = stream.ToArray();
				socket.SendMessage(new Message(data, message?.Address));
			}
		}
		/// <summary>
		/// Produces the same frame as the matching SendMessage overload. The only difference is
		/// that the bytes go to socket.QueueMessage instead of socket.SendMessage; every other
		/// Queue overload differs from its Send twin in the same way.
		/// </summary>
		public void QueueMessage(Register register, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.Register), 0, 4);
				Serializer.Serialize(stream, register);
				byte[] data = stream.ToArray();
				socket.QueueMessage(new Message(data, message?.Address));
			}
		}
		/// <summary>
		/// Called only for frames tagged DebugMessage. The payload object is new for each call, so
		/// an override can keep it without it being reused.
		/// </summary>
		public virtual void OnDebugMessage(Message message, DebugMessage debugMessage)
		{
		}
		/// <summary>
		/// The tag written here and the DebugMessage case in Dispatch must name the same
		/// MessageType member, or the receiver will decode the body as a different type.
		/// </summary>
		public void SendMessage(DebugMessage debugMessage, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.DebugMessage), 0, 4);
				Serializer.Serialize(stream, debugMessage);
				byte[] data = stream.ToArray();
				socket.SendMessage(new Message(data, message?.Address));
			}
		}
		public void QueueMessage(DebugMessage debugMessage, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.DebugMessage), 0, 4);
				Serializer.Serialize(stream, debugMessage);
				byte[] data = stream.ToArray();
				socket.QueueMessage(new Message(data, message?.Address));
			}
		}
		public virtual void OnDisconnect(Message message, Disconnect disconnect)
		{
		}
		/// <summary>
		/// A Disconnect frame is built and handed to the socket like any other; this overload
		/// itself closes nothing.
		/// </summary>
		public void SendMessage(Disconnect disconnect, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.Disconnect), 0, 4);
				Serializer.Serialize(stream, disconnect);
				byte[] data = stream.ToArray();
				socket.SendMessage(new Message(data, message?.Address));
			}
		}
		public void QueueMessage(Disconnect disconnect, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.Disconnect), 0, 4);
				Serializer.Serialize(stream, disconnect);
				byte[] data = stream.ToArray();
				socket.QueueMessage(new Message(data, message?.Address));
			}
		}
		/// <summary>
		/// Only receives the decoded request; any answer must come from the override. It can pass
		/// this message to a Send or Queue overload to reuse its Address.
		/// </summary>
		public virtual void OnRequestEvent(Message message, RequestEvent requestEvent)
		{
		}
		public void SendMessage(RequestEvent requestEvent, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.RequestEvent), 0, 4);
				Serializer.Serialize(stream, requestEvent);
				byte[] data = stream.ToArray();
				socket.SendMessage(new Message(data, message?.Address));
			}
		}
		public void QueueMessage(RequestEvent requestEvent, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.RequestEvent), 0, 4);
				Serializer.Serialize(stream, requestEvent);
				byte[] data = stream.ToArray();
				socket.QueueMessage(new Message(data, message?.Address));
			}
		}
		public virtual void OnSendCommand(Message message, SendCommand sendCommand)
		{
		}
		/// <summary>
		/// The compiler picks the overload from the payload's declared type, so the tag written
		/// always matches the class passed in.
		/// </summary>
		public void SendMessage(SendCommand sendCommand, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.SendCommand), 0, 4);
				Serializer.Serialize(stream, sendCommand);
				byte[] data = stream.ToArray();
				socket.SendMessage(new Message(data, message?.Address));
			}
		}
		public void QueueMessage(SendCommand sendCommand, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.SendCommand), 0, 4);
				Serializer.Serialize(stream, sendCommand);
				byte[] data = stream.ToArray();
				socket.QueueMessage(new Message(data, message?.Address));
			}
		}
		public virtual void OnSendFileSystemEvent(Message message, SendFileSystemEvent sendFileSystemEvent)
		{
		}
		/// <summary>
		/// A null payload still gets its tag written first, and what the serializer then does with
		/// null decides whether a frame is produced.
		/// </summary>
		public void SendMessage(SendFileSystemEvent sendFileSystemEvent, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.SendFileSystemEvent), 0, 4);
				Serializer.Serialize(stream, sendFileSystemEvent);
				byte[] data = stream.ToArray();
				socket.SendMessage(new Message(data, message?.Address));
			}
		}
		public void QueueMessage(SendFileSystemEvent sendFileSystemEvent, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.SendFileSystemEvent), 0, 4);
				Serializer.Serialize(stream, sendFileSystemEvent);
				byte[] data = stream.ToArray();
				socket.QueueMessage(new Message(data, message?.Address));
			}
		}
		public virtual void OnSendAutoMatchEvent(Message message, SendAutoMatchEvent sendAutoMatchEvent)
		{
		}
		public void SendMessage(SendAutoMatchEvent sendAutoMatchEvent, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.SendAutoMatchEvent), 0, 4);
				Serializer.Serialize(stream, sendAutoMatchEvent);
				byte[] data = stream.ToArray();
				socket.SendMessage(new Message(data, message?.Address));
			}
		}
		public void QueueMessage(SendAutoMatchEvent sendAutoMatchEvent, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.SendAutoMatchEvent), 0, 4);
				Serializer.Serialize(stream, sendAutoMatchEvent);
				byte[] data = stream.ToArray();
				socket.QueueMessage(new Message(data, message?.Address));
			}
		}
		/// <summary>
		/// Handlers run on whatever thread calls Dispatch; nothing in this class synchronizes them.
		/// </summary>
		public virtual void OnAutoMatchUserResponse(Message message, AutoMatchUserResponse autoMatchUserResponse)
		{
		}
		/// <summary>
		/// message is optional: pass the received message to reply on its address, or leave it out
		/// to send with a null address.
		/// </summary>
		public void SendMessage(AutoMatchUserResponse autoMatchUserResponse, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.AutoMatchUserResponse), 0, 4);
				Serializer.Serialize(stream, autoMatchUserResponse);
				byte[] data = stream.ToArray();
				socket.SendMessage(new Message(data, message?.Address));
			}
		}
		public void QueueMessage(AutoMatchUserResponse autoMatchUserResponse, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.AutoMatchUserResponse), 0, 4);
				Serializer.Serialize(stream, autoMatchUserResponse);
				byte[] data = stream.ToArray();
				socket.QueueMessage(new Message(data, message?.Address));
			}
		}
		/// <summary>
		/// Frames of this kind decode a SendGameFriendsList payload and arrive here with the rest
		/// of the Message still available.
		/// </summary>
		public virtual void OnSendGameFriendsList(Message message, SendGameFriendsList sendGameFriendsList)
		{
		}
		public void SendMessage(SendGameFriendsList sendGameFriendsList, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.SendGameFriendsList), 0, 4);
				Serializer.Serialize(stream, sendGameFriendsList);
				byte[] data = stream.ToArray();
				socket.SendMessage(new Message(data, message?.Address));
			}
		}
		public void QueueMessage(SendGameFriendsList sendGameFriendsList, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.SendGameFriendsList), 0, 4);
				Serializer.Serialize(stream, sendGameFriendsList);
				byte[] data = stream.ToArray();
				socket.QueueMessage(new Message(data, message?.Address));
			}
		}
		public virtual void OnSendError(Message message, SendError sendError)
		{
		}
		/// <summary>
		/// Sends an error payload to the peer; on the other side it surfaces only through
		/// OnSendError, not as an exception.
		/// </summary>
		public void SendMessage(SendError sendError, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.SendError), 0, 4);
				Serializer.Serialize(stream, sendError);
				byte[] data = stream.ToArray();
				socket.SendMessage(new Message(data, message?.Address));
			}
		}
		public void QueueMessage(SendError sendError, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.SendError), 0, 4);
				Serializer.Serialize(stream, sendError);
				byte[] data = stream.ToArray();
				socket.QueueMessage(new Message(data, message?.Address));
			}
		}
		/// <summary>
		/// Called for SendUserCommand frames only; a SendCommand frame goes to OnSendCommand even
		/// though the names are similar.
		/// </summary>
		public virtual void OnSendUserCommand(Message message, SendUserCommand sendUserCommand)
		{
		}
		public void SendMessage(SendUserCommand sendUserCommand, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.SendUserCommand), 0, 4);
				Serializer.Serialize(stream, sendUserCommand);
				byte[] data = stream.ToArray();
				socket.SendMessage(new Message(data, message?.Address));
			}
		}
		public void QueueMessage(SendUserCommand sendUserCommand, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.SendUserCommand), 0, 4);
				Serializer.Serialize(stream, sendUserCommand);
				byte[] data = stream.ToArray();
				socket.QueueMessage(new Message(data, message?.Address));
			}
		}
		/// <summary>
		/// Each Trigger kind has its own tag, so a receiver can tell the event variants apart
		/// before reading their bodies.
		/// </summary>
		public virtual void OnTriggerAutoMatchEvent(Message message, TriggerAutoMatchEvent triggerAutoMatchEvent)
		{
		}
		public void SendMessage(TriggerAutoMatchEvent triggerAutoMatchEvent, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.TriggerAutoMatchEvent), 0, 4);
				Serializer.Serialize(stream, triggerAutoMatchEvent);
				byte[] data = stream.ToArray();
				socket.SendMessage(new Message(data, message?.Address));
			}
		}
		public void QueueMessage(TriggerAutoMatchEvent triggerAutoMatchEvent, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.TriggerAutoMatchEvent), 0, 4);
				Serializer.Serialize(stream, triggerAutoMatchEvent);
				byte[] data = stream.ToArray();
				socket.QueueMessage(new Message(data, message?.Address));
			}
		}
		public virtual void OnTriggerEvent(Message message, TriggerEvent triggerEvent)
		{
		}
		public void SendMessage(TriggerEvent triggerEvent, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.TriggerEvent), 0, 4);
				Serializer.Serialize(stream, triggerEvent);
				byte[] data = stream.ToArray();
				socket.SendMessage(new Message(data, message?.Address));
			}
		}
		public void QueueMessage(TriggerEvent triggerEvent, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.TriggerEvent), 0, 4);
				Serializer.Serialize(stream, triggerEvent);
				byte[] data = stream.ToArray();
				socket.QueueMessage(new Message(data, message?.Address));
			}
		}
		/// <summary>
		/// Receives the array variant as a single decoded object; any per-element handling is up to
		/// the override.
		/// </summary>
		public virtual void OnTriggerEventArray(Message message, TriggerEventArray triggerEventArray)
		{
		}
		public void SendMessage(TriggerEventArray triggerEventArray, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.TriggerEventArray), 0, 4);
				Serializer.Serialize(stream, triggerEventArray);
				byte[] data = stream.ToArray();
				socket.SendMessage(new Message(data, message?.Address));
			}
		}
		public void QueueMessage(TriggerEventArray triggerEventArray, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.TriggerEventArray), 0, 4);
				Serializer.Serialize(stream, triggerEventArray);
				byte[] data = stream.ToArray();
				socket.QueueMessage(new Message(data, message?.Address));
			}
		}
		/// <summary>
		/// Like every On handler, it returns nothing, and Dispatch ignores what the override does
		/// after it is called.
		/// </summary>
		public virtual void OnTriggerSingleEvent(Message message, TriggerSingleEvent triggerSingleEvent)
		{
		}
		public void SendMessage(TriggerSingleEvent triggerSingleEvent, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.TriggerSingleEvent), 0, 4);
				Serializer.Serialize(stream, triggerSingleEvent);
				byte[] data = stream.ToArray();
				socket.SendMessage(new Message(data, message?.Address));
			}
		}
		public void QueueMessage(TriggerSingleEvent triggerSingleEvent, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.TriggerSingleEvent), 0, 4);
				Serializer.Serialize(stream, triggerSingleEvent);
				byte[] data = stream.ToArray();
				socket.QueueMessage(new Message(data, message?.Address));
			}
		}
		public virtual void OnTriggerStringEvent(Message message, TriggerStringEvent triggerStringEvent)
		{
		}
		public void SendMessage(TriggerStringEvent triggerStringEvent, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.TriggerStringEvent), 0, 4);
				Serializer.Serialize(stream, triggerStringEvent);
				byte[] data = stream.ToArray();
				socket.SendMessage(new Message(data, message?.Address));
			}
		}
		public void QueueMessage(TriggerStringEvent triggerStringEvent, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.TriggerStringEvent), 0, 4);
				Serializer.Serialize(stream, triggerStringEvent);
				byte[] data = stream.ToArray();
				socket.QueueMessage(new Message(data, message?.Address));
			}
		}
		/// <summary>
		/// The string-array variant has its own tag distinct from TriggerStringEvent, so the two
		/// are never decoded as each other.
		/// </summary>
		public virtual void OnTriggerStringArrayEvent(Message message, TriggerStringArrayEvent triggerStringArrayEvent)
		{
		}
		public void SendMessage(TriggerStringArrayEvent triggerStringArrayEvent, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.TriggerStringArrayEvent), 0, 4);
				Serializer.Serialize(stream, triggerStringArrayEvent);
				byte[] data = stream.ToArray();
				socket.SendMessage(new Message(data, message?.Address));
			}
		}
		public void QueueMessage(TriggerStringArrayEvent triggerStringArrayEvent, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.TriggerStringArrayEvent), 0, 4);
				Serializer.Serialize(stream, triggerStringArrayEvent);
				byte[] data = stream.ToArray();
				socket.QueueMessage(new Message(data, message?.Address));
			}
		}
		public virtual void OnTriggerRectEvent(Message message, TriggerRectEvent triggerRectEvent)
		{
		}
		/// <summary>
		/// Builds the whole frame in memory before handing it over, so a partly serialized payload
		/// never reaches the socket.
		/// </summary>
		public void SendMessage(TriggerRectEvent triggerRectEvent, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.TriggerRectEvent), 0, 4);
				Serializer.Serialize(stream, triggerRectEvent);
				byte[] data = stream.ToArray();
				socket.SendMessage(new Message(data, message?.Address));
			}
		}
		public void QueueMessage(TriggerRectEvent triggerRectEvent, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.TriggerRectEvent), 0, 4);
				Serializer.Serialize(stream, triggerRectEvent);
				byte[] data = stream.ToArray();
				socket.QueueMessage(new Message(data, message?.Address));
			}
		}
		/// <summary>
		/// Called for TriggerFloatEvent frames; the value arrives already decoded by protobuf-net
		/// from the payload bytes.
		/// </summary>
		public virtual void OnTriggerFloatEvent(Message message, TriggerFloatEvent triggerFloatEvent)
		{
		}
		public void SendMessage(TriggerFloatEvent triggerFloatEvent, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.TriggerFloatEvent), 0, 4);
				Serializer.Serialize(stream, triggerFloatEvent);
				byte[] data = stream.ToArray();
				socket.SendMessage(new Message(data, message?.Address));
			}
		}
		public void QueueMessage(TriggerFloatEvent triggerFloatEvent, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.TriggerFloatEvent), 0, 4);
				Serializer.Serialize(stream, triggerFloatEvent);
				byte[] data = stream.ToArray();
				socket.QueueMessage(new Message(data, message?.Address));
			}
		}
		/// <summary>
		/// The last handler; its case is the final one in Dispatch's switch.
		/// </summary>
		public virtual void OnTriggerBoolEvent(Message message, TriggerBoolEvent triggerBoolEvent)
		{
		}
		public void SendMessage(TriggerBoolEvent triggerBoolEvent, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.TriggerBoolEvent), 0, 4);
				Serializer.Serialize(stream, triggerBoolEvent);
				byte[] data = stream.ToArray();
				socket.SendMessage(new Message(data, message?.Address));
			}
		}
		/// <summary>
		/// The last of the Send/Queue pairs. Every overload writes through the one socket field, so
		/// replacing that field redirects all later sends and queues.
		/// </summary>
		public void QueueMessage(TriggerBoolEvent triggerBoolEvent, Message message = null)
		{
			using(MemoryStream stream = new MemoryStream())
			{
				stream.Write(BitConverter.GetBytes((int)MessageType.TriggerBoolEvent), 0, 4);
				Serializer.Serialize(stream, triggerBoolEvent);
				byte[] data = stream.ToArray();
				socket.QueueMessage(new Message(data, message?.Address));
			}
		}
	}
}

using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using Dratavo.Logging;

namespace Dratavo.SocketInterface
{
    /// <summary>
    /// One connection: its TCP socket with an outgoing and an incoming channel processor, and optionally
    /// a UDP socket with an outgoing and an incoming processor. Contracts and messages go out over TCP,
    /// packets over UDP when there is a UDP channel; everything received is raised as MessageReceived.
    /// </summary>
    public abstract class BaseSocketInterface : ISocketInterface, IDisposable
    {
        private SymmetricAlgorithm encryptionAlgorithm;
        private IncomingChannelProcessor incomingChannelProcessor;
        private int disconnectRaised;
        protected bool _isDisposing;

        public event EventHandler<MessageEventArgs> MessageReceived;
        public event EventHandler<SocketDisconnectEventArgs> Disconnected;

        protected BaseSocketInterface(int clientID)
        {
            ClientID = clientID;
            DateCreated = DateTime.UtcNow;
        }

        public int ClientID { get; set; }
        public Socket Socket { get; protected set; }
        public bool IsAuthenticated { get; set; }
        public bool IsConnected { get; private set; }
        public bool IsDisconnecting { get; private set; }
        public bool IsHandshaken { get; set; }
        public DateTime DateCreated { get; private set; }
        public DateTime DateLastHandshake { get; set; }
        public ISocketSession Session { get; set; }

        /// <summary>
        /// The algorithm for [EncryptedContract]s; the session's when none is set here.
        /// </summary>
        public SymmetricAlgorithm EncryptionAlgorithm
        {
            get { return encryptionAlgorithm ?? (Session != null ? Session.EncryptionAlgorithm : null); }
            set { encryptionAlgorithm = value; }
        }

        public OutgoingChannelProcessor OutgoingChannelProcessor { get; private set; }
        public OutgoingChannelProcessor OutgoingDataChannelProcessor { get; private set; }
        public IncomingUdpChannelProcessor IncomingDataChannelProcessor { get; private set; }

        /// <summary>
        /// Builds the channel processors and starts receiving on TCP. The UDP receive is started by the owner
        /// (IncomingDataChannelProcessor.Start) once its socket has sent and so is bound.
        /// </summary>
        protected void Initialize(Socket tcpSocket, ISocketEventArgsPool tcpPool, SocketAsyncEventArgs tcpOut, SocketAsyncEventArgs tcpIn,
            Socket udpSocket, ISocketEventArgsPool udpPool, SocketAsyncEventArgs udpOut, bool isServer, SocketAsyncEventArgs udpIn)
        {
            Socket = tcpSocket;
            OutgoingChannelProcessor = new OutgoingChannelProcessor(this, tcpPool, tcpOut, ChannelType.Tcp, tcpSocket);
            incomingChannelProcessor = new IncomingChannelProcessor(this, tcpPool, tcpIn, ChannelType.Tcp, tcpSocket);

            if (udpSocket != null && udpOut != null)
            {
                OutgoingDataChannelProcessor = new OutgoingChannelProcessor(this, udpPool, udpOut, ChannelType.Udp, udpSocket);
            }

            if (udpSocket != null && udpIn != null)
            {
                IncomingDataChannelProcessor = new IncomingUdpChannelProcessor(this, udpPool, udpIn, udpSocket);
            }

            IsConnected = true;
            incomingChannelProcessor.Start();
        }

        public void SendContract(IContract contract)
        {
            SendMessage(contract.ToMessage(ClientID, EncryptionAlgorithm));
        }

        public void SendMessage(Message message)
        {
            var processor = OutgoingChannelProcessor;
            if (processor != null)
            {
                processor.SendMessage(message);
            }
        }

        public void SendPacket(IContract contract)
        {
            SendPacket(contract.ToMessage(ClientID, EncryptionAlgorithm));
        }

        /// <summary>
        /// Sends over UDP, or over TCP when this connection has no UDP channel.
        /// </summary>
        public void SendPacket(Message message)
        {
            var processor = OutgoingDataChannelProcessor ?? OutgoingChannelProcessor;
            if (processor != null)
            {
                processor.SendMessage(message);
            }
        }

        public void RaiseMessageReceived(Message message)
        {
            var handler = MessageReceived;
            if (handler != null)
            {
                handler(this, new MessageEventArgs(message));
            }
        }

        public void RaiseDisconnect(SocketDisconnectReason reason)
        {
            RaiseDisconnect(new SocketDisconnectEventArgs(reason));
        }

        public void RaiseDisconnect(SocketError socketError)
        {
            RaiseDisconnect(new SocketDisconnectEventArgs(socketError));
        }

        /// <summary>
        /// Runs once: closes the TCP socket, disposes the processors and raises Disconnected. It does not call
        /// the virtual Dispose (a subclass's Dispose may wait on a thread that is disconnecting).
        /// </summary>
        private void RaiseDisconnect(SocketDisconnectEventArgs e)
        {
            if (Interlocked.Exchange(ref disconnectRaised, 1) != 0)
            {
                return;
            }

            IsDisconnecting = true;

            try
            {
                var socket = Socket;
                if (socket != null)
                {
                    if (socket.Connected)
                    {
                        socket.Shutdown(SocketShutdown.Both);
                    }
                    socket.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Debug(ex, "Closing the socket failed");
            }

            foreach (var processor in new BaseChannelProcessor[] { OutgoingChannelProcessor, incomingChannelProcessor, OutgoingDataChannelProcessor, IncomingDataChannelProcessor })
            {
                if (processor != null)
                {
                    processor.Dispose();
                }
            }

            IsConnected = false;

            var handler = Disconnected;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public virtual void Dispose()
        {
            if (_isDisposing)
            {
                return;
            }

            _isDisposing = true;
            RaiseDisconnect(SocketDisconnectReason.Dispose);
        }
    }
}

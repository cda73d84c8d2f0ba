/*
 * Opens a client connection to a remote address and port over TCP and, depending on the options,
 * also over a UDP socket aimed at the same endpoint. The constructor only creates the TCP socket.
 * Connect must succeed before SetupSockets builds the SocketAsyncEventArgs, gives each one a
 * buffer from the shared BufferManager and hands them to the base Initialize. After that, the
 * completion callbacks pass each finished send or receive to the channel processor stored in the
 * args' UserToken.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Net;
using Dratavo.Logging;

namespace Dratavo.SocketInterface
{
    public class ClientSocketInterface : BaseSocketInterface
    {
        /// <summary>
        /// Created only in SetupSockets when the options include UDP. It stays null for TCP-only
        /// clients, which Dispose checks for.
        /// </summary>
        private Socket udpSocket;        
        public event EventHandler Connecting;
        private readonly BufferManager bufferManager;
        private readonly IPAddress remoteAddress;
        private readonly ClientSocketOptions Options;

        public int Port { get; protected set; }

        public ClientSocketInterface(IPAddress remoteAddress, int port, ClientSocketOptions options = ClientSocketOptions.TcpAndUdp)
            : base(0)
        {
            Options = options;
            this.remoteAddress = remoteAddress;
            Port = port;
            // Shared buffer source: SetupSockets draws one buffer from it for each of the two TCP
            // args and, when UDP is enabled, the two UDP args.
            bufferManager = new BufferManager(12000, 3000);
            {
                // NoDelay turns off Nagle batching, so small messages go out without waiting to be
                // combined.
                this.Socket = new Socket(this.remoteAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp) {NoDelay = true };
                IsAuthenticated = true;
            }
        }

        /// <summary>
        /// Returns true only when the TCP socket ends up connected. Otherwise it returns false,
        /// after closing the socket or after Close itself throws.
        /// </summary>
        protected bool Connect(int millisecondsTimeout = 2000)
        {
            IAsyncResult res = null;
            bool isConnected = false;

            try
            {
                res = Socket.BeginConnect(remoteAddress, Port, null,null);
                // Blocks for at most the timeout. If the timeout elapses, isConnected stays false,
                // so EndConnect is skipped and the socket is closed below.
                isConnected = res.AsyncWaitHandle.WaitOne(millisecondsTimeout, true);
            }
            catch (SocketException se)
            {
                Logger.Warn(se,"Unable to connect via APM method");
                try
                {
                    // Synchronous fallback, used when BeginConnect throws. Here res stays null, so
                    // the EndConnect step is skipped.
                    Socket.Connect(remoteAddress, Port);
                    isConnected = true;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Unable to connect via normal code");
                }
            }

            try
            {
                if (isConnected && res != null)
                {
                    // EndConnect reports a refused or failed attempt as an exception, and the
                    // catch turns the result back to false.
                    Socket.EndConnect(res);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex,"Host Refused Connection");
                isConnected = false;
            }

            try
            {
                // Also checks Socket.Connected, so the result does not rest on the wait handle
                // alone.
                if (!isConnected || !Socket.Connected)
                {
                    Socket.Close(0);
                    return false;
                }
            }
            catch
            {
                return false;
            }

            SetupSockets(Socket);

            return true;
        }

        private void SetupSockets(Socket baseSocket)
        {
            SocketAsyncEventArgs tcpOut = new SocketAsyncEventArgs() { AcceptSocket = baseSocket };
            tcpOut.Completed += SendTcpChunkCompleted;
            bufferManager.SetBuffer(tcpOut);

            SocketAsyncEventArgs tcpIn = new SocketAsyncEventArgs() { AcceptSocket = baseSocket };
            tcpIn.Completed += ReceiveTcpCompleted;
            bufferManager.SetBuffer(tcpIn);

            SocketAsyncEventArgs udpEIn = null;
            SocketAsyncEventArgs udpEOut = null;
            // With TcpOnly both UDP args stay null, and the base receives no UDP channel.
            if (Options == ClientSocketOptions.UdpOnly || Options == ClientSocketOptions.TcpAndUdp)
            {
                udpSocket = new Socket(remoteAddress.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                // Turns on per-packet information, which ReceiveMessageFrom operations report and
                // which ReceiveUdpCompleted accepts.
                udpSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.PacketInformation, true);

                IPEndPoint remoteEp = new IPEndPoint(remoteAddress, Port);

                udpEOut = new SocketAsyncEventArgs();
                udpEOut.Completed += SendUdpChunkCompleted;                
                udpEOut.RemoteEndPoint = remoteEp;
                bufferManager.SetBuffer(udpEOut);

                udpEIn = new SocketAsyncEventArgs();
                udpEIn.Completed += ReceiveUdpCompleted;
                udpEIn.RemoteEndPoint = remoteEp;
                bufferManager.SetBuffer(udpEIn);
            }

            //always create a tcp message
            Initialize(baseSocket, null, tcpOut, tcpIn, udpSocket, null, udpEOut, false, udpEIn);
        }

        
        public void SendTestMessage()
        {
            byte[] bMessage = Encoding.UTF8.GetBytes("HEH IM A MESSAGE BODY");
            Message outMessage = Message.FromOutgoing(0, bMessage, 1, false, this.OutgoingChannelProcessor);
            this.OutgoingChannelProcessor.SendMessage(outMessage);
        }

        /// <summary>
        /// Each completion callback casts UserToken to the processor type its channel expects and
        /// ignores args with no token. It throws if the finished operation does not match the
        /// channel's direction.
        /// </summary>
        private void ReceiveTcpCompleted(object sender, SocketAsyncEventArgs e)
        {
            var processor = (IncomingChannelProcessor)e.UserToken;
            if (processor == null)
                return;

            var operation = e.LastOperation;
            if (operation == SocketAsyncOperation.Receive)
            {            
                processor.ProcessReceive(e);
            }
            else
            {
                throw new Exception("WRONG OPERATION!!!!!");
            }
        }

        private void SendTcpChunkCompleted(object sender, SocketAsyncEventArgs e)
        {
            var processor = (OutgoingChannelProcessor)e.UserToken;
            if (processor == null)
                return;

            var operation = e.LastOperation;
            if (operation == SocketAsyncOperation.Send)
            {
                processor.ProcessSend(e);
            }
            else
            {
                throw new Exception("WRONG OPERATION!!!!!");
            }
        }

        private void SendUdpChunkCompleted(object sender, SocketAsyncEventArgs e)
        {
            var processor = (OutgoingChannelProcessor)e.UserToken;
            if (processor == null)
                return;

            var operation = e.LastOperation;
            if(operation == SocketAsyncOperation.SendTo)
            {
                processor.ProcessSend(e);
            }
            else
            {
                throw new Exception("WRONG OPERATION!!!!!");
            }
        }

        private void ReceiveUdpCompleted(object sender, SocketAsyncEventArgs e)
        {
            var processor = (IncomingUdpChannelProcessor)e.UserToken;
            if (processor == null)
                return;

            var operation = e.LastOperation;
            // A UDP receive may complete as either ReceiveFrom or ReceiveMessageFrom, so both are
            // passed to the processor.
            if ( operation == SocketAsyncOperation.ReceiveFrom || operation == SocketAsyncOperation.ReceiveMessageFrom)
            {
                processor.ProcessReceive(e);
            }
            else
            {
                throw new Exception("WRONG OPERATION!!!!!");
            }
        }

        public override void Dispose()
        {
            // Repeated calls return at once. The UDP socket is disposed only after base.Dispose
            // has run.
            if (_isDisposing) { return; }
            base.Dispose();
            if (udpSocket != null)
            {
                udpSocket.Dispose();
            }
        }

        /// <summary>
        /// Passes the reason to the base RaiseDisconnect.
        /// </summary>
        public void Disconnect(SocketDisconnectReason reason)
        {
            RaiseDisconnect(reason);
        }
    }
}

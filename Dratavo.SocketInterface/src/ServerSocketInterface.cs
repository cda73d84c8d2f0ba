/*
 * Wraps a server-side client connection that is given as existing TCP and optional UDP sockets,
 * together with their SocketAsyncEventArgs pools. The constructor requires a disconnect handler
 * and subscribes it. Initialize must then be called: it takes two TCP args from the TCP pool, one
 * for receiving and one for sending, and one UDP arg when a UDP socket exists. It then passes
 * these, along with the pools, to the base Initialize.
 */
using System;
using System.Net.Sockets;

namespace Dratavo.SocketInterface
{
    public class ServerSocketInterface : BaseSocketInterface
    {
        protected readonly ISocketEventArgsPool TcpPool;
        protected readonly ISocketEventArgsPool UdpPool;
        protected readonly Socket UdpSocket; 

        public ServerSocketInterface(EventHandler<SocketDisconnectEventArgs> disconnectedEventHandler, int clientID, Socket tcpSocket, ISocketEventArgsPool tcpPool, Socket udpSocket, ISocketEventArgsPool udpPool)
            : base(clientID)
        {
            if (disconnectedEventHandler == null)
            {
                throw new ArgumentException(" disconnectedEventHandler cannot be null ", "disconnectedEventHandler");
            }

            Disconnected += disconnectedEventHandler;

            Socket = tcpSocket;
            TcpPool = tcpPool;
            UdpPool = udpPool;
            UdpSocket = udpSocket;
        }

        public void Initialize()
        {
            var eInTcp = TcpPool.Get();
            eInTcp.AcceptSocket = Socket;
            var eOutTcp = TcpPool.Get();
            eOutTcp.AcceptSocket = Socket;

            if(UdpSocket != null)
            {
                var eUdp = UdpPool.Get();
                eUdp.AcceptSocket = UdpSocket;
                Initialize(Socket, TcpPool, eOutTcp, eInTcp, UdpSocket, UdpPool, eUdp, true, null);
            }
            else
            {
                Initialize(Socket, TcpPool, eOutTcp, eInTcp, null, null, null, true, null);
            }
        }

    }
}

/*
 * Stand-in for the voice server program's socket host (not in the repo). Listens on 127.0.0.1 (TCP and
 * UDP on one port), accepts connections and serves each through one ServerSocketInterface. A client is
 * authenticated by its first message. The shared UDP socket is read here: a framed datagram is raised as a
 * message of the client its header names, anything else (RTP voice) as PacketReceived of the client named by
 * its SSRC; either way the datagram's sender becomes that client's UDP destination.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Dratavo.Logging;
using Dratavo.SocketInterface;

namespace VoiceServer
{
    public class SocketServer : IDisposable
    {
        private readonly Socket listener;
        private readonly Socket udpSocket;
        private readonly SocketEventArgsPool tcpPool = new SocketEventArgsPool();
        private readonly SocketEventArgsPool udpPool = new SocketEventArgsPool();
        private readonly ConcurrentDictionary<int, ServerSocketInterface> clients = new ConcurrentDictionary<int, ServerSocketInterface>();
        private int lastClientID;
        private volatile bool disposed;

        /// <summary>Raised before the client starts receiving, so handlers see its first message.</summary>
        public event Action<ServerSocketInterface> ClientAccepted;
        public event Action<ServerSocketInterface, byte[]> PacketReceived;

        public int Port { get; private set; }

        public SocketServer(int port)
        {
            listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            listener.Bind(new IPEndPoint(IPAddress.Loopback, port));
            Port = ((IPEndPoint)listener.LocalEndPoint).Port;
            udpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            udpSocket.Bind(new IPEndPoint(IPAddress.Loopback, Port));
        }

        public void Start()
        {
            listener.Listen(16);
            new Thread(AcceptLoop) { IsBackground = true, Name = "VoiceServer accept" }.Start();
            new Thread(UdpLoop) { IsBackground = true, Name = "VoiceServer udp" }.Start();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                Socket socket;
                try
                {
                    socket = listener.Accept();
                }
                catch (Exception)
                {
                    return;
                }

                socket.NoDelay = true;
                var client = new ServerSocketInterface(OnClientDisconnected, Interlocked.Increment(ref lastClientID), socket, tcpPool, udpSocket, udpPool);
                clients[client.ClientID] = client;
                client.MessageReceived += (s, e) => client.IsAuthenticated = true;

                var accepted = ClientAccepted;
                if (accepted != null)
                {
                    accepted(client);
                }

                client.Initialize();
            }
        }

        private void OnClientDisconnected(object sender, SocketDisconnectEventArgs e)
        {
            var client = (ServerSocketInterface)sender;
            ServerSocketInterface removed;
            clients.TryRemove(client.ClientID, out removed);
            Logger.Info("Client " + client.ClientID + " disconnected: " + e.DisconnectReason);
            client.Dispose();
        }

        private void UdpLoop()
        {
            var buffer = new byte[SocketConstants.BufferSize];
            while (true)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int length;
                try
                {
                    length = udpSocket.ReceiveFrom(buffer, ref from);
                }
                catch (SocketException)
                {
                    if (disposed)
                    {
                        return;
                    }
                    continue;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                if (length < 12)
                {
                    continue;
                }

                var data = new byte[length];
                Buffer.BlockCopy(buffer, 0, data, 0, length);
                bool framed = length >= MessageHeader.HeaderSize && MessageHeader.HeaderSize + data.ToInt32LE(4) == length;

                ServerSocketInterface client;
                if (!clients.TryGetValue(framed ? data.ToInt32LE(0) : (int)data.ToUInt32BE(8), out client) || client.OutgoingDataChannelProcessor == null)
                {
                    continue;
                }

                var remote = (IPEndPoint)from;
                var eventArgs = client.OutgoingDataChannelProcessor.EventArgs;
                if (eventArgs != null)
                {
                    eventArgs.SetRemoteEndPoint(remote.Address, remote.Port);
                }

                try
                {
                    if (framed)
                    {
                        var message = Message.FromIncoming();
                        message.AddIncomingData(data, message.AddHeaderData(data, 0));
                        client.RaiseMessageReceived(message);
                    }
                    else if (PacketReceived != null)
                    {
                        PacketReceived(client, data);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex, "Unable to handle a UDP packet");
                }
            }
        }

        public void Dispose()
        {
            disposed = true;
            listener.Close();
            udpSocket.Close();
            foreach (var client in clients.Values)
            {
                client.Dispose();
            }
        }
    }
}

/*
 * Handles each received datagram for one interface and restarts the receive before handling the
 * packet. The payload is copied out first so the shared buffer can be refilled at once. A
 * HandlePacket callback may claim the raw bytes; otherwise the datagram is parsed as one message
 * with a header. Failures are only logged, and the receive loop continues.
 */
using System;
using System.Net.Sockets;
using Dratavo.Logging;

namespace Dratavo.SocketInterface
{
  /// <summary>
  /// This class processes incoming UDP data.
  /// </summary>
  public class IncomingUdpChannelProcessor : BaseChannelProcessor
  {
    /// <summary>
    /// Returning true marks the datagram as handled and skips the message parsing.
    /// </summary>
    public Func<BaseSocketInterface, byte[], bool> HandlePacket { get; set; }

    
    public IncomingUdpChannelProcessor(BaseSocketInterface socketInterface, ISocketEventArgsPool socketEventArgsPool, SocketAsyncEventArgs e, Socket socket)
      : base(socketInterface, socketEventArgsPool, e, ChannelType.Udp, socket)
    {
    }

    public override void ProcessReceive(SocketAsyncEventArgs e)
    {
      var socketInterface = _socketInterface;
      if (socketInterface == null || socketInterface.IsDisconnecting)
        return;

      if (e.SocketError != SocketError.Success)
      {
        // Disconnects without starting a new receive, which ends the loop for this channel.
        socketInterface.RaiseDisconnect(e.SocketError);
        return;
      }
      
      // Makes sure the receive is started only once, whether the code returns early, throws or
      // runs to the end.
      bool receiveStarted = false;
      try
      {
        // based on the documentation of ProcessReceive, this cannot hapen, just to be sure
        if (e.BytesTransferred == 0)
          return;

        var data = new byte[e.BytesTransferred];
        Buffer.BlockCopy(e.Buffer, e.Offset, data, 0, e.BytesTransferred);

        StartReceive(e);
        receiveStarted = true;

        if (HandlePacket == null || !HandlePacket(socketInterface, data))
        {
          if (data.Length < MessageHeader.HeaderSize)
            return; // drop packages that are too small

          var packet = Message.FromIncoming();
          var read = packet.AddHeaderData(data, 0);
          read += packet.AddIncomingData(data, read);
          // A datagram is handled on its own, so a message that it does not complete is discarded.
          if (packet.IsReceiveComplete)
            socketInterface.RaiseMessageReceived(packet);
        }

        Trace("OUT");
      }
      catch (Exception ex)
      {
        Logger.Error(ex, "Unable to parse the UDP data", new { e.BytesTransferred });
      }
      finally
      {
        if (!receiveStarted)
          StartReceive(e);
      }
    }
  }
}

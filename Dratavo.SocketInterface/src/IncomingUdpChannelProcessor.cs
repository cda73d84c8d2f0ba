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
    public Func<BaseSocketInterface, byte[], bool> HandlePacket { get; set; }

    
    public IncomingUdpChannelProcessor(BaseSocketInterface socketInterface, ISocketEventArgsPool socketEventArgsPool, SocketAsyncEventArgs e, Socket socket)
      : base(socketInterface, socketEventArgsPool, e, ChannelType.Udp, socket)
    {
    }

    public override void ProcessReceive(SocketAsyncEventArgs e)
    {
      var intf = _socketInterface;
      if (intf == null || intf.IsDisconnecting)
        return;

      if (e.SocketError != SocketError.Success)
      {
        intf.RaiseDisconnect(e.SocketError);
        return;
      }
      
      bool delayed = false;
      try
      {
        // based on the documentation of ProcessReceive, this cannot hapen, just to be sure
        if (e.BytesTransferred == 0)
          return;

        var tmp = new byte[e.BytesTransferred];
        Buffer.BlockCopy(e.Buffer, e.Offset, tmp, 0, e.BytesTransferred);

        StartReceive(e);
        delayed = true;

        if (HandlePacket == null || !HandlePacket(intf, tmp))
        {
          if (tmp.Length < MessageHeader.HeaderSize)
            return; // drop packages that are too small

          var packet = Message.FromIncoming();
          var read = packet.AddHeaderData(tmp, 0);
          read += packet.AddIncomingData(tmp, read);
          if (packet.IsReceiveComplete)
            intf.RaiseMessageReceived(packet);
        }

        Trace("OUT");
      }
      catch (Exception ex)
      {
        Logger.Error(ex, "Unable to parse the UDP data", new { e.BytesTransferred });
      }
      finally
      {
        if (!delayed)
          StartReceive(e);
      }
    }
  }
}

/*
 * Handles completed stream receives for one channel and decides whether to keep receiving or to
 * disconnect. The first receive may arrive before authentication, but any later receive on an
 * unauthenticated interface disconnects. A socket error, zero bytes or an unexpected exception
 * also disconnects, while a header parse failure only drops the partial message. The lock on
 * _syncRoot keeps processing in step with teardown, and the next receive is started after the lock
 * is released.
 */
using Dratavo.SocketInterface.Exceptions;
using Dratavo.Logging;
using System;
using System.Net.Sockets;

namespace Dratavo.SocketInterface
{
  public class IncomingChannelProcessor : BaseChannelProcessor
  {
    /// <summary>
    /// Stays true until the first receive passes the socket error and zero-byte checks.
    /// </summary>
    private bool _firstReceive;

    public IncomingChannelProcessor(BaseSocketInterface socketInterface, ISocketEventArgsPool socketEventArgsPool, SocketAsyncEventArgs e, ChannelType type, Socket socket)
      : base(socketInterface, socketEventArgsPool, e, type, socket)
    {
      _firstReceive = true;
    }

    public override void ProcessReceive(SocketAsyncEventArgs e)
    {
      Trace("OUT");

      lock (_syncRoot)
      {
        // ignore incoming traffic if we're not alive
        // as this will trigger an endless loop if it happens during Disconnect()
        var socketInterface = _socketInterface;
        if (!_isAlive || socketInterface == null)
          return;

        try
        {
          if (!_firstReceive && !socketInterface.IsAuthenticated)
          {
            RaiseDisconnect(SocketDisconnectReason.NotAuthenticated);
            return;
          }

          if (e.SocketError != SocketError.Success)
          {
            RaiseDisconnect(e.SocketError);
            return;
          }

          if (e.BytesTransferred == 0)
          {
            RaiseDisconnect(SocketDisconnectReason.NoData);
            return;
          }

          _firstReceive = false;
          ProcessIncomingData(e);
        }
        catch (HeaderParseException ex)
        {
          if (socketInterface != null && (_firstReceive || socketInterface.IsAuthenticated))
            Logger.Warn(ex, "Unable to parse data header", new { socketInterface.IsAuthenticated, _firstReceive });
          // Drops the partially assembled message so that the next receive starts from a new
          // header.
          _incomingMessage = null;
        }
        catch (Exception ex)
        {
          Logger.Error(ex);
          RaiseDisconnect(SocketDisconnectReason.ProcessingError);
          return;
        }
      }

      // Reached only when no branch above returned, so a disconnected channel stops receiving.
      StartReceive(e);
    }
  }
}

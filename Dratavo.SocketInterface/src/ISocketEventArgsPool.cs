/*
 * Pools SocketAsyncEventArgs: Get lends one out, Return hands it back.
 */
namespace Dratavo.SocketInterface
{
    using System.Net.Sockets;

    public interface ISocketEventArgsPool
    {
        bool Return(SocketAsyncEventArgs e);

        SocketAsyncEventArgs Get();
    }
}

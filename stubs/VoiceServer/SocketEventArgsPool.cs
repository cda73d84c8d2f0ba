/*
 * Stand-in for the voice server program's event args pool (the repo has only ISocketEventArgsPool).
 * Hands out SocketAsyncEventArgs with a SocketConstants.BufferSize buffer whose completions go to the
 * channel processor in UserToken, and takes them back for reuse.
 */
using System.Collections.Concurrent;
using System.Net.Sockets;
using Dratavo.SocketInterface;

namespace VoiceServer
{
    public class SocketEventArgsPool : ISocketEventArgsPool
    {
        private readonly ConcurrentStack<SocketAsyncEventArgs> pool = new ConcurrentStack<SocketAsyncEventArgs>();

        public SocketAsyncEventArgs Get()
        {
            SocketAsyncEventArgs e;
            if (pool.TryPop(out e))
            {
                return e;
            }

            e = new SocketAsyncEventArgs();
            e.SetBuffer(new byte[SocketConstants.BufferSize], 0, SocketConstants.BufferSize);
            e.Completed += OnCompleted;
            return e;
        }

        public bool Return(SocketAsyncEventArgs e)
        {
            e.AcceptSocket = null;
            pool.Push(e);
            return true;
        }

        private static void OnCompleted(object sender, SocketAsyncEventArgs e)
        {
            var processor = e.UserToken as BaseChannelProcessor;
            if (processor == null)
            {
                return;
            }

            if (e.LastOperation == SocketAsyncOperation.Send || e.LastOperation == SocketAsyncOperation.SendTo)
            {
                processor.ProcessSend(e);
            }
            else
            {
                processor.ProcessReceive(e);
            }
        }
    }
}

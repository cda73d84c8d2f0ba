using System.Net.Sockets;

namespace Dratavo.SocketInterface
{
    /// <summary>
    /// One block allocated up front and handed out in slots of bufferSize bytes, one slot per SocketAsyncEventArgs.
    /// </summary>
    public class BufferManager
    {
        private readonly byte[] buffer;
        private readonly int bufferSize;
        private int currentIndex;

        public BufferManager(int totalBytes, int bufferSize)
        {
            this.buffer = new byte[totalBytes];
            this.bufferSize = bufferSize;
        }

        public bool SetBuffer(SocketAsyncEventArgs e)
        {
            lock (buffer)
            {
                if (currentIndex + bufferSize > buffer.Length)
                {
                    return false;
                }

                e.SetBuffer(buffer, currentIndex, bufferSize);
                currentIndex += bufferSize;
                return true;
            }
        }
    }
}

/*
 * Holds compile-time sizing constants for callers. Because they are const, their values are copied
 * into callers when those are compiled, so a change takes effect only after the callers are
 * rebuilt.
 */
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace Dratavo.SocketInterface
{
    public class SocketConstants
    {
        /// <summary>
        /// The size of the buffers.
        /// </summary>
        public const int BufferSize = 1500;
        /// <summary>
        /// The number of operations to initially allocate in the freelist.
        /// </summary>
        public const int OperationsToPreallocate = 2;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SocketConstants() { }
    }
}

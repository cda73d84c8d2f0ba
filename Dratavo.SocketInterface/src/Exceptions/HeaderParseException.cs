using System;
using System.Runtime.CompilerServices;

namespace Dratavo.SocketInterface.Exceptions
{
    /// <summary>
    /// Thrown when an error occurs determining the type of a packet.
    /// </summary>
    public class HeaderParseException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HeaderParseException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HeaderParseException(String message) : base(message) { }
    }
}

/*
 * Carries why a socket connection ended by pairing a SocketDisconnectReason with a SocketError.
 * Both public constructors chain into one private constructor, so every instance has both
 * properties set, and the private setters keep them fixed after construction.
 */
using System;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace Dratavo.SocketInterface
{
    /// <summary>
    /// Which property has meaning depends on the constructor used: the error constructor forces the
    /// reason to SocketDisconnectReason.SocketError, and the reason constructor reports
    /// SocketError.Success, so handlers should check DisconnectReason before reading SocketError.
    /// </summary>
    public class SocketDisconnectEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the socket error.
        /// </summary>
        /// <value>
        /// The socket error.
        /// </value>
        public SocketError SocketError { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        /// <summary>
        /// Gets the disconnect reason.
        /// </summary>
        /// <value>
        /// The disconnect reason.
        /// </value>
        public SocketDisconnectReason DisconnectReason { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SocketDisconnectEventArgs"/> class.
        /// </summary>
        /// <param name="socketError">The socket error.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SocketDisconnectEventArgs(SocketError socketError) : this(SocketDisconnectReason.SocketError, socketError) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="SocketDisconnectEventArgs"/> class.
        /// </summary>
        /// <param name="reason">The reason.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SocketDisconnectEventArgs(SocketDisconnectReason reason) : this(reason, SocketError.Success) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="SocketDisconnectEventArgs"/> class.
        /// </summary>
        /// <param name="disconnectReason">The disconnect reason.</param>
        /// <param name="socketError">The socket error.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SocketDisconnectEventArgs(SocketDisconnectReason disconnectReason, SocketError socketError)
        {
            // E.g. new SocketDisconnectEventArgs(SocketError.ConnectionReset) arrives here with
            // the reason SocketDisconnectReason.SocketError and the error ConnectionReset.
            DisconnectReason = disconnectReason;
            SocketError = socketError;
        }
    }
}

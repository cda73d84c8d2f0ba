/*
 * Extension helpers that prepare a reused SocketAsyncEventArgs for its next operation and wrap its
 * buffer region as a ByteBuffer. SetRemoteEndPoint and SetBufferLength change the event in place
 * before a send. GetSendBuffer exposes the region a caller fills, and GetRecvBuffer exposes only
 * the bytes a completed receive delivered.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace Dratavo.SocketInterface
{
    /// <summary>
    /// Extension methods for <see cref="SocketAsyncEventArgs"/>.
    /// </summary>
    public static class SocketAsyncEventArgsEx
    {
        // Helper methods to access values.

        /// <summary>
        /// Sets the remote endpoint.
        /// </summary>
        /// <param name="address">The IP address.</param>
        /// <param name="port">The port.</param>
        /// <param name="e">The socket event.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetRemoteEndPoint(this SocketAsyncEventArgs e, IPAddress address, int port)
        {
            // The as-cast gives null both when no endpoint is set and when the endpoint is a
            // non-IP EndPoint such as DnsEndPoint, so in either case a new IPEndPoint is created.
            var endpoint = e.RemoteEndPoint as IPEndPoint;
            if (endpoint == null)
            {
                e.RemoteEndPoint = endpoint = new IPEndPoint(address, port);
            }
            else
            {
                // An existing IPEndPoint is changed in place rather than replaced, so any other
                // holder of that same object sees the new address and port.
                endpoint.Address = address;
                endpoint.Port = port;
            }
        }

        /// <summary>
        /// Sets the length of the buffer.
        /// </summary>
        /// <param name="length">The length of the buffer.</param>
        /// <param name="e">The socket event.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetBufferLength(this SocketAsyncEventArgs e, int length)
        {
            // SetBuffer keeps the array and offset and only changes Count; e.g. with Offset 0 and
            // Count 1500, a length of 20 gives Count 20.
            if (e.Count != length)
            {
                e.SetBuffer(e.Offset, length);
            }
        }

        /// <summary>
        /// Gets the buffer to use for sending.
        /// </summary>
        /// <param name="e">The socket event.</param>
        /// <param name="size">The size of the buffer.</param>
        /// <returns>The send buffer.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ByteBuffer GetSendBuffer(this SocketAsyncEventArgs e, int size)
        {
            return new ByteBuffer(e.Buffer, e.Offset, size);

        }

        /// <summary>
        /// Gets the buffer to use for receiving.
        /// </summary>
        /// <param name="e">The socket event.</param>
        /// <returns>The receive buffer.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ByteBuffer GetRecvBuffer(this SocketAsyncEventArgs e)
        {
            // BytesTransferred only has meaning after an operation completes, so call this from
            // the receive completion; a receive of 0 bytes gives an empty view.
            return new ByteBuffer(e.Buffer, e.Offset, e.BytesTransferred);
        }
    }
}

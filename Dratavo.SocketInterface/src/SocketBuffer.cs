/*
 * A value-type view over the bytes that a completed SocketAsyncEventArgs holds, capturing the
 * endpoint, array, offset and byte count when it is built. Every accessor takes an offset relative
 * to the captured Offset and adds it before touching the array, so callers index from the start of
 * the received data. Numeric reads and writes are forwarded to BytesEx, copies go through
 * Buffer.BlockCopy, and Bytes wraps the same region again as a ByteBuffer. Only the array
 * reference is captured, so reusing the event for another receive can overwrite the contents this
 * view reads.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace Dratavo.SocketInterface
{
    /// <summary>
    /// Copying this struct copies its four fields, not the bytes, so all copies share one array.
    /// </summary>
    public struct SocketBuffer
    {
        /// <summary>
        /// The sender.
        /// </summary>
        public readonly IPEndPoint Sender;
        /// <summary>
        /// The buffer.
        /// </summary>
        public readonly byte[] Buffer;
        /// <summary>
        /// The offset.
        /// </summary>
        public readonly int Offset;
        /// <summary>
        /// The count of bytes.
        /// </summary>
        public readonly int Count;
        /// <summary>
        /// Initializes a new instance of the <see cref="SocketBuffer"/> struct.
        /// </summary>
        /// <param name="e">The socket event.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SocketBuffer(SocketAsyncEventArgs e)
        {
            // The cast throws InvalidCastException if the event's endpoint is some other EndPoint
            // type, and a null endpoint is stored as null. The fields are read once here, so later
            // changes to the event's Offset or BytesTransferred do not reach this value.
            Sender = (IPEndPoint)e.RemoteEndPoint;
            Buffer = e.Buffer;
            Offset = e.Offset;
            // Count comes from BytesTransferred, so for a receive it is the number of bytes
            // actually delivered, not the capacity of the buffer.
            Count = e.BytesTransferred;
        }

        /// <summary>
        /// Gets or sets the <see cref="System.Byte"/> at the specified index.
        /// </summary>
        /// <value>
        /// The <see cref="System.Byte"/>.
        /// </value>
        /// <param name="index">The index.</param>
        /// <returns>The byte at the index.</returns>
        public byte this[int index]
        {
            // The index is relative to Offset and is checked only against the array length, not
            // against Count: with Offset 100 and Count 10, index 15 reads Buffer[115] without
            // error if the array is that long.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Buffer[Offset + index]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Buffer[Offset + index] = value; }
        }

        /// <summary>
        /// Gets the bytes.
        /// </summary>
        /// <value>
        /// The bytes.
        /// </value>
        public ByteBuffer Bytes
        {
            // Builds a ByteBuffer from the same array, offset and count each time it is read.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return new ByteBuffer(Buffer, Offset, Count);
            }
        }

        /// <summary>
        /// Copies the block.
        /// </summary>
        /// <param name="srcOffset">The source offset.</param>
        /// <param name="dst">The destination.</param>
        /// <param name="dstOffset">The destination offset.</param>
        /// <param name="count">The count.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void BlockCopy(int srcOffset, Array dst, int dstOffset, int count)
        {
            // Buffer.BlockCopy counts bytes, so for a non-byte destination array dstOffset and
            // count are byte positions, not element indices; e.g. dstOffset 4 into an int[] starts
            // at element 1. It throws ArgumentException if either range runs past the end of its
            // array.
            System.Buffer.BlockCopy(Buffer, Offset + srcOffset, dst, dstOffset, count);
        }

        /// <summary>
        /// Copies the block.
        /// </summary>
        /// <param name="srcOffset">The source offset.</param>
        /// <param name="dst">The destination.</param>
        /// <param name="dstOffset">The destination offset.</param>
        /// <param name="count">The count.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void BlockCopy(int srcOffset, ByteBuffer dst, int dstOffset, int count)
        {
            // dstOffset is relative to the destination's own Offset, in the same way that
            // srcOffset is relative to Offset on this side.
            System.Buffer.BlockCopy(Buffer, Offset + srcOffset, dst.Buffer, dst.Offset + dstOffset, count);
        }

        /// <summary>
        /// Copies the block.
        /// </summary>
        /// <param name="srcOffset">The source offset.</param>
        /// <param name="dst">The destination.</param>
        /// <param name="dstOffset">The destination offset.</param>
        /// <param name="count">The count.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void BlockCopy(int srcOffset, SocketBuffer dst, int dstOffset, int count)
        {
            // The destination struct is passed by copy, but its Buffer is the same array, so the
            // bytes land in the caller's data.
            System.Buffer.BlockCopy(Buffer, Offset + srcOffset, dst.Buffer, dst.Offset + dstOffset, count);
        }

        /// <summary>
        /// Each setter and reader below adds Offset to the caller's offset and forwards to the
        /// BytesEx method of the same name and type; e.g. SetBytesBE(int, 4) on a view at Offset 20
        /// calls BytesEx.SetBytesBE at array position 24. No range check against Count happens
        /// here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBytes(bool value, int offset) { BytesEx.SetBytes(Buffer, value, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBytesLE(bool value, int offset) { BytesEx.SetBytesLE(Buffer, value, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBytesLE(ushort value, int offset) { BytesEx.SetBytesLE(Buffer, value, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBytesLE(uint value, int offset) { BytesEx.SetBytesLE(Buffer, value, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBytesLE(ulong value, int offset) { BytesEx.SetBytesLE(Buffer, value, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBytesLE(short value, int offset) { BytesEx.SetBytesLE(Buffer, value, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBytesLE(int value, int offset) { BytesEx.SetBytesLE(Buffer, value, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBytesLE(long value, int offset) { BytesEx.SetBytesLE(Buffer, value, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBytesBE(bool value, int offset) { BytesEx.SetBytes(Buffer, value, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBytesBE(ushort value, int offset) { BytesEx.SetBytesBE(Buffer, value, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBytesBE(uint value, int offset) { BytesEx.SetBytesBE(Buffer, value, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBytesBE(ulong value, int offset) { BytesEx.SetBytesBE(Buffer, value, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBytesBE(short value, int offset) { BytesEx.SetBytesBE(Buffer, value, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBytesBE(int value, int offset) { BytesEx.SetBytesBE(Buffer, value, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBytesBE(long value, int offset) { BytesEx.SetBytesBE(Buffer, value, Offset + offset); }
        /// <summary>
        /// The readers follow the same pattern, so a value read at offset 0 starts at the first
        /// received byte, Buffer[Offset].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ToBoolean(int offset) { return BytesEx.ToBoolean(Buffer, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ToBooleanLE(int offset) { return BytesEx.ToBooleanLE(Buffer, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ushort ToUInt16LE(int offset) { return BytesEx.ToUInt16LE(Buffer, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public uint ToUInt32LE(int offset) { return BytesEx.ToUInt32LE(Buffer, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ulong ToUInt64LE(int offset) { return BytesEx.ToUInt64LE(Buffer, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public short ToInt16LE(int offset) { return BytesEx.ToInt16LE(Buffer, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int ToInt32LE(int offset) { return BytesEx.ToInt32LE(Buffer, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public long ToInt64LE(int offset) { return BytesEx.ToInt64LE(Buffer, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ToBooleanBE(int offset) { return BytesEx.ToBooleanBE(Buffer, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ushort ToUInt16BE(int offset) { return BytesEx.ToUInt16BE(Buffer, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public uint ToUInt32BE(int offset) { return BytesEx.ToUInt32BE(Buffer, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ulong ToUInt64BE(int offset) { return BytesEx.ToUInt64BE(Buffer, Offset + offset); }
        /// <summary>
        /// Only the start position is translated here; how many bytes each type spans and how they
        /// are ordered is decided inside BytesEx.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public short ToInt16BE(int offset) { return BytesEx.ToInt16BE(Buffer, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int ToInt32BE(int offset) { return BytesEx.ToInt32BE(Buffer, Offset + offset); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public long ToInt64BE(int offset) { return BytesEx.ToInt64BE(Buffer, Offset + offset); }
    }
}

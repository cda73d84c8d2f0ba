/*
 * Static extension methods write integers into a caller's byte array at a given offset and read
 * them back in either byte order, routing every width through one shared Write and one shared Read
 * that move size bytes. Booleans take a single byte, and the BlockCopy wrappers forward to
 * Buffer.BlockCopy, the ByteBuffer one shifting by that buffer's own offset.
 */
using System;

namespace Dratavo.SocketInterface
{
    /// <summary>
    /// Little- and big-endian reads and writes of numbers at an offset in a byte array.
    /// </summary>
    public static class BytesEx
    {
        /// <summary>
        /// Byte i of value (value &gt;&gt; 8*i, lowest first) lands at offset+i when little-endian,
        /// otherwise at offset+size-1-i: for 0x1234 with size 2 big-endian, 0x34 goes to offset+1
        /// and 0x12 to offset. Bits above size bytes are dropped, and there is no bounds check, so
        /// offset+size beyond the array throws IndexOutOfRangeException.
        /// </summary>
        private static void Write(byte[] bytes, ulong value, int offset, int size, bool littleEndian)
        {
            for (int i = 0; i < size; i++)
            {
                bytes[offset + (littleEndian ? i : size - 1 - i)] = (byte)(value >> (8 * i));
            }
        }

        /// <summary>
        /// Mirror of Write: the byte at the same mapped position supplies bits 8*i upward, so Read
        /// returns exactly what Write stored for the same size and order; bytes 0x12 0x34 read
        /// big-endian with size 2 give 0x1234.
        /// </summary>
        private static ulong Read(byte[] bytes, int offset, int size, bool littleEndian)
        {
            ulong value = 0;
            for (int i = 0; i < size; i++)
            {
                value |= (ulong)bytes[offset + (littleEndian ? i : size - 1 - i)] << (8 * i);
            }
            return value;
        }

        public static void SetBytes(this byte[] bytes, bool value, int offset) { bytes[offset] = (byte)(value ? 1 : 0); }
        public static void SetBytesLE(this byte[] bytes, bool value, int offset) { SetBytes(bytes, value, offset); }
        public static void SetBytesLE(this byte[] bytes, ushort value, int offset) { Write(bytes, value, offset, 2, true); }
        public static void SetBytesLE(this byte[] bytes, uint value, int offset) { Write(bytes, value, offset, 4, true); }
        public static void SetBytesLE(this byte[] bytes, ulong value, int offset) { Write(bytes, value, offset, 8, true); }
        /// <summary>
        /// Casting a negative value to ulong sign-extends it, so -2 becomes all ones except the
        /// lowest bit, but only the low size bytes are written; the array gets the usual
        /// two's-complement form, here 0xFE 0xFF.
        /// </summary>
        public static void SetBytesLE(this byte[] bytes, short value, int offset) { Write(bytes, (ulong)value, offset, 2, true); }
        public static void SetBytesLE(this byte[] bytes, int value, int offset) { Write(bytes, (ulong)value, offset, 4, true); }
        public static void SetBytesLE(this byte[] bytes, long value, int offset) { Write(bytes, (ulong)value, offset, 8, true); }
        public static void SetBytesBE(this byte[] bytes, ushort value, int offset) { Write(bytes, value, offset, 2, false); }
        public static void SetBytesBE(this byte[] bytes, uint value, int offset) { Write(bytes, value, offset, 4, false); }
        public static void SetBytesBE(this byte[] bytes, ulong value, int offset) { Write(bytes, value, offset, 8, false); }
        public static void SetBytesBE(this byte[] bytes, short value, int offset) { Write(bytes, (ulong)value, offset, 2, false); }
        public static void SetBytesBE(this byte[] bytes, int value, int offset) { Write(bytes, (ulong)value, offset, 4, false); }
        public static void SetBytesBE(this byte[] bytes, long value, int offset) { Write(bytes, (ulong)value, offset, 8, false); }

        /// <summary>
        /// Any nonzero byte reads as true; the LE and BE variants are identical because a single
        /// byte has no order.
        /// </summary>
        public static bool ToBoolean(this byte[] bytes, int offset) { return bytes[offset] != 0; }
        public static bool ToBooleanLE(this byte[] bytes, int offset) { return bytes[offset] != 0; }
        public static bool ToBooleanBE(this byte[] bytes, int offset) { return bytes[offset] != 0; }
        public static ushort ToUInt16LE(this byte[] bytes, int offset) { return (ushort)Read(bytes, offset, 2, true); }
        public static uint ToUInt32LE(this byte[] bytes, int offset) { return (uint)Read(bytes, offset, 4, true); }
        public static ulong ToUInt64LE(this byte[] bytes, int offset) { return Read(bytes, offset, 8, true); }
        /// <summary>
        /// Narrowing the ulong restores the sign: bytes 0xFE 0xFF read little-endian give 0xFFFE,
        /// which the short cast turns into -2.
        /// </summary>
        public static short ToInt16LE(this byte[] bytes, int offset) { return (short)Read(bytes, offset, 2, true); }
        public static int ToInt32LE(this byte[] bytes, int offset) { return (int)Read(bytes, offset, 4, true); }
        public static long ToInt64LE(this byte[] bytes, int offset) { return (long)Read(bytes, offset, 8, true); }
        public static ushort ToUInt16BE(this byte[] bytes, int offset) { return (ushort)Read(bytes, offset, 2, false); }
        public static uint ToUInt32BE(this byte[] bytes, int offset) { return (uint)Read(bytes, offset, 4, false); }
        public static ulong ToUInt64BE(this byte[] bytes, int offset) { return Read(bytes, offset, 8, false); }
        public static short ToInt16BE(this byte[] bytes, int offset) { return (short)Read(bytes, offset, 2, false); }
        public static int ToInt32BE(this byte[] bytes, int offset) { return (int)Read(bytes, offset, 4, false); }
        public static long ToInt64BE(this byte[] bytes, int offset) { return (long)Read(bytes, offset, 8, false); }

        public static void BlockCopy(this byte[] src, int srcOffset, Array dst, int dstOffset, int count)
        {
            Buffer.BlockCopy(src, srcOffset, dst, dstOffset, count);
        }

        public static void BlockCopy(this byte[] src, int srcOffset, ByteBuffer dst, int dstOffset, int count)
        {
            Buffer.BlockCopy(src, srcOffset, dst.Buffer, dst.Offset + dstOffset, count);
        }
    }
}

/*
 * Wraps a window of a shared byte array and turns window-relative positions into absolute ones by
 * adding Offset. The actual work goes to System.Buffer.BlockCopy for copying, or to BytesEx for
 * writing and reading values in a chosen byte order. Being a struct with readonly fields, every
 * copy of a ByteBuffer refers to the same array, so a write through any copy is seen through all
 * the others.
 */
using System;

namespace Dratavo.SocketInterface
{
	/// <summary>
	/// Custom buffer represents a slice of a larger buffer.
	/// </summary>
	public struct ByteBuffer
	{
		/// <summary>
		/// The physical byte array the buffer references.
		/// </summary>
		public readonly byte[] Buffer;

		/// <summary>
		/// Index into the <see cref="Buffer"/> where the <see cref="ByteBuffer"/> begins.
		/// </summary>
		public readonly int Offset;

		/// <summary>
		/// Data length within the buffer
		/// </summary>
		public readonly int Count;

		/// <summary>
		/// Nothing is validated: buffer, offset and count are stored as given, so a null buffer or
		/// a window past the array's end fails only when accessed.
		/// </summary>
		public ByteBuffer(byte[] buffer, int offset, int count)
		{
			Buffer = buffer;
			Offset = offset;
			Count = count;
		}

		/// <summary>
		/// Accesses a single byte at a specified index within the buffer.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public byte this[int index]
		{
			get
			{
				// For a buffer built with offset 100, this[3] reads Buffer[103]. Count is not
				// consulted, so only the bounds of the whole underlying array are enforced.
				return Buffer[Offset + index];
			}

			set
			{
				Buffer[Offset + index] = value;
			}
		}

		/// <summary>
		/// Copies a number of bytes from this buffer into another byte array.
		/// Consider copying bytes that have non-primitive types.
		/// </summary>
		/// <param name="srcOffset">The offset from <see cref="Offset"/> in this buffer which indicates the start of the byte copy.</param>
		/// <param name="dst">The destination buffer to copy bytes into.</param>
		/// <param name="dstOffset">The offset into the destination buffer to begin copying bytes.</param>
		/// <param name="count">The number of bytes to copy.</param>
		public void BlockCopy(int srcOffset, Array dst, int dstOffset, int count)
		{
			// srcOffset is relative to this window while dstOffset is absolute in dst;
			// System.Buffer.BlockCopy counts both offsets and count in bytes, even when dst is an
			// array of a wider primitive type.
			System.Buffer.BlockCopy(Buffer, Offset + srcOffset, dst, dstOffset, count);
		}

		/// <summary>
		/// Copies a number of bytes from this buffer into another byte buffer.
		/// </summary>
		/// <param name="srcOffset">The offset from <see cref="Offset"/> in this buffer which indicates the start of the byte copy.</param>
		/// <param name="dst">The destination buffer to copy bytes into.</param>
		/// <param name="dstOffset">The offset into the destination buffer to begin copying bytes.</param>
		/// <param name="count">The number of bytes to copy.</param>
		public void BlockCopy(int srcOffset, ByteBuffer dst, int dstOffset, int count)
		{
			// Both sides are shifted by their own Offset: from a source at offset 100 into a
			// destination at offset 40, srcOffset 2 and dstOffset 5 copy from index 102 to index
			// 45.
			System.Buffer.BlockCopy(Buffer, Offset + srcOffset, dst.Buffer, dst.Offset + dstOffset, count);
		}

		/// <summary>
		/// Copies a number of bytes from this buffer into another socket-oriented byte buffer.
		/// </summary>
		/// <param name="srcOffset">The offset from <see cref="Offset"/> in this buffer which indicates the start of the byte copy.</param>
		/// <param name="dst">The destination buffer to copy bytes into.</param>
		/// <param name="dstOffset">The offset into the destination buffer to begin copying bytes.</param>
		/// <param name="count">The number of bytes to copy.</param>
		public void BlockCopy(int srcOffset, SocketBuffer dst, int dstOffset, int count)
		{
			// Works like the ByteBuffer overload, using the SocketBuffer's Buffer and Offset.
			System.Buffer.BlockCopy(Buffer, Offset + srcOffset, dst.Buffer, dst.Offset + dstOffset, count);
		}

		#region Write Byte

		public void SetBytes(bool value, int offset)
		{
			// Writers pass the absolute position Offset + offset to BytesEx and leave the encoding
			// to it; offset 4 in a window starting at 100 writes from index 104.
			BytesEx.SetBytes(Buffer, value, Offset + offset);
		}

		#region Write Little-Endian (Client/Agent Default)

		public void SetBytesLE(bool value, int offset)
		{
			BytesEx.SetBytesLE(Buffer, value, Offset + offset);
		}

		public void SetBytesLE(ushort value, int offset)
		{
			BytesEx.SetBytesLE(Buffer, value, Offset + offset);
		}

		public void SetBytesLE(uint value, int offset)
		{
			BytesEx.SetBytesLE(Buffer, value, Offset + offset);
		}

		public void SetBytesLE(ulong value, int offset)
		{
			BytesEx.SetBytesLE(Buffer, value, Offset + offset);
		}

		public void SetBytesLE(short value, int offset)
		{
			BytesEx.SetBytesLE(Buffer, value, Offset + offset);
		}

		public void SetBytesLE(int value, int offset)
		{
			BytesEx.SetBytesLE(Buffer, value, Offset + offset);
		}

		public void SetBytesLE(long value, int offset)
		{
			BytesEx.SetBytesLE(Buffer, value, Offset + offset);
		}

		#endregion

		#region Write Big-Endian (Server Default)

		public void SetBytesBE(bool value, int offset)
		{
			BytesEx.SetBytes(Buffer, value, Offset + offset);
		}

		public void SetBytesBE(ushort value, int offset)
		{
			// Big-endian writers differ from the little-endian ones only in which BytesEx method
			// they call; position handling is identical.
			BytesEx.SetBytesBE(Buffer, value, Offset + offset);
		}

		public void SetBytesBE(uint value, int offset)
		{
			BytesEx.SetBytesBE(Buffer, value, Offset + offset);
		}

		public void SetBytesBE(ulong value, int offset)
		{
			BytesEx.SetBytesBE(Buffer, value, Offset + offset);
		}

		public void SetBytesBE(short value, int offset)
		{
			BytesEx.SetBytesBE(Buffer, value, Offset + offset);
		}

		public void SetBytesBE(int value, int offset)
		{
			BytesEx.SetBytesBE(Buffer, value, Offset + offset);
		}

		public void SetBytesBE(long value, int offset)
		{
			BytesEx.SetBytesBE(Buffer, value, Offset + offset);
		}

		#endregion

		#endregion

		#region Read Byte

		#region Read Little-Endian (Client/Agent Default)

		public bool ToBoolean(int offset)
		{
			// Readers resolve positions the same way as the writers, so reading at offset 4 of a
			// window starting at 100 begins at index 104.
			return BytesEx.ToBoolean(Buffer, Offset + offset);
		}

		public bool ToBooleanLE(int offset)
		{
			// ToBoolean and ToBooleanLE call different BytesEx methods, though both read at the
			// same absolute position.
			return BytesEx.ToBooleanLE(Buffer, Offset + offset);
		}

		public ushort ToUInt16LE(int offset)
		{
			return BytesEx.ToUInt16LE(Buffer, Offset + offset);
		}

		public uint ToUInt32LE(int offset)
		{
			return BytesEx.ToUInt32LE(Buffer, Offset + offset);
		}

		public ulong ToUInt64LE(int offset)
		{
			return BytesEx.ToUInt64LE(Buffer, Offset + offset);
		}

		public short ToInt16LE(int offset)
		{
			return BytesEx.ToInt16LE(Buffer, Offset + offset);
		}

		public int ToInt32LE(int offset)
		{
			return BytesEx.ToInt32LE(Buffer, Offset + offset);
		}

		public long ToInt64LE(int offset)
		{
			return BytesEx.ToInt64LE(Buffer, Offset + offset);
		}

		#endregion

		#region Read Big-Endian (Server Default)

		public bool ToBooleanBE(int offset)
		{
			// Big-endian readers use the same position rule as the little-endian ones and differ
			// only in the BytesEx method called.
			return BytesEx.ToBooleanBE(Buffer, Offset + offset);
		}

		public ushort ToUInt16BE(int offset)
		{
			return BytesEx.ToUInt16BE(Buffer, Offset + offset);
		}

		public uint ToUInt32BE(int offset)
		{
			return BytesEx.ToUInt32BE(Buffer, Offset + offset);
		}

		public ulong ToUInt64BE(int offset)
		{
			return BytesEx.ToUInt64BE(Buffer, Offset + offset);
		}

		public short ToInt16BE(int offset)
		{
			return BytesEx.ToInt16BE(Buffer, Offset + offset);
		}

		public int ToInt32BE(int offset)
		{
			return BytesEx.ToInt32BE(Buffer, Offset + offset);
		}

		public long ToInt64BE(int offset)
		{
			return BytesEx.ToInt64BE(Buffer, Offset + offset);
		}

		#endregion

		#endregion
	}
}

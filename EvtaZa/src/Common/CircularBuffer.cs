/*
 * A fixed-size ring of bytes between a writer and a reader. Write appends at the write position
 * and Read removes from the read position; both wrap past the end of the array, and the byte count
 * tracks how much lies between them. Write and Read hold the same lock, so one thread can fill
 * while another drains without corrupting the positions. A write that exceeds the free space is
 * truncated rather than overwriting unread data, a read returns at most what is stored, and both
 * return the number of bytes actually moved.
 */
using System;
using System.Linq;

namespace EvtaZa.Common
{
    /// <summary>
    /// A dirt-simple circular byte[] that supports write and read
    /// operations, with writes and reads guarded by a lock
    /// </summary>
    public class CircularBuffer
    {
        #region private members
        private readonly byte[] m_Bytes;
        private readonly object m_LockObject;

        // starting position of writes, in bytes
        private int m_WritePosition;

        // starting position of reads, in bytes
        private int m_ReadPosition;

        // number of bytes currently in the buffer
        private int m_ByteCount;
        #endregion

        /// <summary>
        /// Create a new circular buffer
        /// </summary>
        /// <param name="size">Max buffer size in bytes</param>
        public CircularBuffer(int size)
        {
            this.m_LockObject = new object();
            this.m_Bytes = new byte[size];
        }

        /// <summary>
        /// Write data to the buffer
        /// </summary>
        /// <param name="data">Data to write</param>
        /// <param name="offset">Offset into data to read from</param>
        /// <param name="count">Number of bytes to write</param>
        /// <returns>Number of bytes actually written</returns>
        public int Write(byte[] data, int offset, int count)
        {
            lock (this.m_LockObject)
            {
                int bytesWritten = 0;
                // Caps count at the free space and silently drops the excess, so callers must
                // compare the return value with what they asked to write.
                if (count > this.m_Bytes.Length - this.m_ByteCount)
                {
                    count = this.m_Bytes.Length - this.m_ByteCount;
                }
                // write to end
                int writeToEnd = Math.Min(this.m_Bytes.Length - this.m_WritePosition, count);
                Array.Copy(data, offset, this.m_Bytes, this.m_WritePosition, writeToEnd);
                this.m_WritePosition += writeToEnd;
                this.m_WritePosition %= this.m_Bytes.Length;
                bytesWritten += writeToEnd;
                // Example: with capacity 8, write position 6 and 6 bytes free, writing 5 bytes
                // puts 2 at positions 6 and 7, wraps the position to 0, then puts the remaining 3
                // at 0 to 2, leaving the position at 3.
                if (bytesWritten < count)
                {
                    Array.Copy(data, offset + bytesWritten, this.m_Bytes, this.m_WritePosition, count - bytesWritten);
                    this.m_WritePosition += (count - bytesWritten);
                    bytesWritten = count;
                }
                this.m_ByteCount += bytesWritten;
                return bytesWritten;
            }
        }

        /// <summary>
        /// Read from the buffer
        /// </summary>
        /// <param name="data">Buffer to read into</param>
        /// <param name="offset">Offset into read buffer</param>
        /// <param name="count">Bytes to read</param>
        /// <returns>Number of bytes actually read</returns>
        public int Read(byte[] data, int offset, int count)
        {
            lock (this.m_LockObject)
            {
                // Asking for more than is stored returns only the stored bytes, and an empty
                // buffer returns 0 and leaves the destination untouched.
                if (count > this.m_ByteCount)
                {
                    count = this.m_ByteCount;
                }
                int bytesRead = 0;
                int readToEnd = Math.Min(this.m_Bytes.Length - this.m_ReadPosition, count);
                Array.Copy(this.m_Bytes, this.m_ReadPosition, data, offset, readToEnd);
                bytesRead += readToEnd;
                this.m_ReadPosition += readToEnd;
                this.m_ReadPosition %= this.m_Bytes.Length;

                // This second copy handles the wrap: after the read position has wrapped to 0, it
                // takes the rest from the start of the array.
                if (bytesRead < count)
                {
                    Array.Copy(this.m_Bytes, this.m_ReadPosition, data, offset + bytesRead, count - bytesRead);
                    this.m_ReadPosition += (count - bytesRead);
                    bytesRead = count;
                }
                this.m_ByteCount -= bytesRead;
                return bytesRead;
            }
        }

        /// <summary>
        /// Maximum length of this circular buffer
        /// </summary>
        public int MaxLength
        {
            get
            {
                return this.m_Bytes.Length;
            }
        }

        /// <summary>
        /// Number of bytes currently stored in the circular buffer
        /// </summary>
        public int Count
        {
            get
            {
                return this.m_ByteCount;
            }
        }

        /// <summary>
        /// Resets the buffer
        /// </summary>
        public void Reset()
        {
            lock (this.m_LockObject)
            {
                this.m_ByteCount = 0;
                this.m_ReadPosition = 0;
                this.m_WritePosition = 0;
            }
        }

        /// <summary>
        /// Advances the buffer, discarding bytes
        /// </summary>
        /// <param name="count">Bytes to advance</param>
        public void Advance(int count)
        {
            lock (this.m_LockObject)
            {
                // Discarding everything, or more than is stored, resets both positions to 0. Otherwise
                // only the read side moves, skipping count bytes modulo the capacity.
                if (count >= this.m_ByteCount)
                {
                    Reset();
                }
                else
                {
                    this.m_ByteCount -= count;
                    this.m_ReadPosition += count;
                    this.m_ReadPosition %= MaxLength;
                }
            }
        }
    }
}

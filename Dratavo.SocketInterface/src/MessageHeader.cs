/*
 * Holds the fixed 13-byte prefix of every message: the client id at offset 0, the body size at 4
 * and the message type at 8, each written as a little-endian int, and the serialized flag at byte
 * 12. An outgoing header is encoded in its constructor and is complete at once. An incoming header
 * starts empty and is filled through AddIncomingData, possibly across several calls. It is decoded
 * and range-checked as soon as its last byte arrives.
 */
using System;
using System.Linq;
using Dratavo.Logging;
using Dratavo.SocketInterface.Exceptions;

namespace Dratavo.SocketInterface
{
    public class MessageHeader
    {
        public const int HeaderSize = 13;

        public int ClientID { get; set; }

        public int BodySize { get; set; }

        public int MessageType { get; set; }

        public bool IsSerialized { get; set; }
        /// <summary>
        /// For a 100-byte body this is 113, the length of the whole framed message.
        /// </summary>
        public int TotalSize { get { return HeaderSize + this.BodySize; } }


        private readonly byte[] bytes;

        /// <summary>
        /// Number of header bytes filled so far, from 0 to HeaderSize. IsComplete compares it with
        /// HeaderSize.
        /// </summary>
        private int headerPointer;

        public MessageHeader()
        {
            bytes = new byte[HeaderSize];
        }

        public MessageHeader(int sessionID, int bodySize, int messageType, bool isSerialized)
        {
            bytes = new byte[HeaderSize];
            ClientID = sessionID;
            BodySize = bodySize;
            MessageType = messageType;
            IsSerialized = isSerialized;

            BytesEx.SetBytesLE(bytes, ClientID, 0);

            BytesEx.SetBytesLE(bytes, BodySize, 4);

            BytesEx.SetBytesLE(bytes, MessageType, 8);

            BytesEx.SetBytesLE(bytes, IsSerialized, 12);

            headerPointer = HeaderSize; //pointer is the same, since this object is fully populated

        }

        /// <summary>
        /// Returns true when all bytes of the header have been populated.
        /// </summary>
        public bool IsComplete
        {
            get
            {
                return headerPointer == HeaderSize;
            }
        }       

        //Basically, this handles incoming messages
        /// <summary>
        /// Receives and populates the header with bytes given, until the header is complete or the given bytes run out.
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="startingIndex"></param>
        /// <returns>Returns the number of bytes read</returns>
        public int AddIncomingData(byte[] bytes, int startingIndex)
        {
            if (IsComplete)
            {
                throw new Exception("Message header is complete and cannot accept new data");
            }

            int bytesRead = 0;

            // Copies one byte at a time, so a header split across receive buffers resumes where it
            // stopped. Example: with the pointer at 0, startingIndex 8 and an array of length 12,
            // it reads 4 bytes and stops while still incomplete. The next call, with fresh data,
            // continues at header offset 4. startingIndex must be below the array length, because
            // the first copy happens before the bounds check.
            while (headerPointer < HeaderSize)
            {
                Buffer.BlockCopy(bytes, startingIndex + bytesRead, this.bytes, headerPointer, 1);
                bytesRead++;
                headerPointer++;
                
                if ((startingIndex + bytesRead) >= bytes.Length) break;
            }
            
            if (IsComplete)
            {
                ParseHeader(bytes, startingIndex);
            }

            return bytesRead;
        }   

        private void ParseHeader(byte[] data, int startingIndex)
        {
            ClientID = BytesEx.ToInt32LE(this.bytes, 0);
            BodySize = BytesEx.ToInt32LE(this.bytes, 4);
            MessageType = BytesEx.ToInt32LE(this.bytes, 8);
            IsSerialized = BytesEx.ToBooleanLE(this.bytes, 12);

            // Rejects zero, negative and oversized bodies, so Message never allocates a body from
            // an out-of-range length.
            if(BodySize < 1 || BodySize > Message.MaxMessageSize)
            {
                throw new HeaderParseException("Body size from just-completed header is invalid: " + BodySize + ".");
            }
        }

        public byte[] GetBytes()
        {
            return bytes;
        }
    }
}

using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using Dratavo.SocketInterface.Exceptions;

namespace Dratavo.SocketInterface
{
    public class Message : IDisposable
    {
        public MessageHeader Header { get; set; }
        public const int MaxMessageSize = 1024000;

        #region "Private variables"
        private byte[] bytes;

        private int bytesReceived = 0;

        private bool isInitialized = false;

        private int sentPointer = 0;
        #endregion

        private Message(MessageHeader header)
        {
            Header = header;
        }

        public int ReceiveBytesRemaining { get { return Header.TotalSize - bytesReceived; } }
        public bool IsReceiveComplete { get { return ReceiveBytesRemaining == 0; } }

    	public static Message FromIncoming()
        {	
			//We don't set any data here, because we don't want to do it until all of the 
			//header information has been passed in by the socket. 
			//AddHeaderData will take care of that.
			return new Message(new MessageHeader());
        }
        
        /// <summary>
        /// Adds bytes to the header object. If the header has been completed after adding the bytes, the body is initialized.
        /// </summary>
        /// <param name="data">A byte array containing the data in the form of either an entire header, or just enough to complete the header</param>
        /// <param name="startingIndex">If the array has entire messages, the start index where the data should be read</param>
        /// <returns>Returns the number of bytes added to the header (so that the received can count how many bytes have been read)</returns>
    	public int AddHeaderData(byte[] data, int startingIndex)
    	{
    		if(Header == null) { throw new ArgumentException("The message is not in the state to accept header data"); }

    		int bytesAdded = Header.AddIncomingData(data, startingIndex);

    		if (Header.IsComplete)
    			InitializeBody();

    		return bytesAdded;
    	}
    	
        #region "Static functions for message initialization"
        /// <summary>
        /// Creates a message object out of a supplied byte message. Puts the headers in the correct positions.
        /// Sets up the message for sending, BUT DOES NOT MARK IT AS READY FOR SENDING. The user needs to do that.
        /// </summary>
        /// <param name="sessionID">The session (client) id written to the header</param>
        /// <param name="body">The message body as a byte array</param>
        /// <param name="messageType">The message type written to the header</param>
        /// <param name="isSerialized">Whether the body is serialized</param>
        /// <param name="parentChannel">The channel the message belongs to</param>
        /// <returns>Returns a new message object (for an outgoing message) populated with the given information</returns>
        public static Message FromOutgoing(int sessionID, byte[] body, int messageType, bool isSerialized = false, BaseChannelProcessor parentChannel = null)
        {
            Message returnValue = new Message(new MessageHeader(sessionID, body.Length, messageType, isSerialized));
            returnValue.SetOutgoingData(body);

            return returnValue;
        }

        public static Message FromRawOutgoing(byte[] body)
        {
            Message returnValue = new Message(new MessageHeader(0, body.Length - MessageHeader.HeaderSize, 0, false));
            returnValue.SetOutgoingData(body, true);
            return returnValue;
        }
        #endregion


        #region IDisposable Members
        public void Dispose()
        {
            bytes = null;
        }
        #endregion
        
        public byte[] GetBytes()
        {
            if( bytes == null )
            {
                throw new InvalidOperationException("Message bytes have not been set");
            }                 
            return bytes;
        }

        /// <summary>
        /// Returns the data that was sent through a message (without the header information)
        /// </summary>
        /// <returns></returns>
        public byte[] GetBody()
        {
            if (bytes == null)
            {
                throw new InvalidOperationException("Message bytes have not been set");
            }           


            byte[] body = new byte[Header.BodySize];
            Buffer.BlockCopy(bytes, MessageHeader.HeaderSize, body, 0, Header.BodySize);
            return body;
        }

        public void InitializeBody()
        {
            if (isInitialized) { throw new Exception("Message has already initialized its body"); }

            if (Header == null) { throw new Exception("Message object has no header and cannot initialize its body"); }

            if (!Header.IsComplete) { throw new Exception("Message object has an incomplete header and cannot initialize its body"); }

            if (Header.BodySize < 1) { throw new Exception("Message object has invalid body size: " + Header.BodySize + ".  Cannot initialize body"); }

            if (Header.TotalSize > MaxMessageSize)
            {
                throw new Exception("Too big of a message! MaxMessageSize=" + MaxMessageSize + ", TotalMessageSize=" + Header.TotalSize + ".  Cannot initialize body");
            }

            bytes = new byte[Header.TotalSize];
            isInitialized = true;

            this.AddIncomingData(Header.GetBytes());
        }

        public void SetOutgoingData(byte[] data, bool omitHeader = false)
        {
            
            if (omitHeader)
            {
                bytes = data;
            }
            else
            {
                bytes = new byte[Header.TotalSize];

                Buffer.BlockCopy(Header.GetBytes(), 0, bytes, 0, MessageHeader.HeaderSize);

                Buffer.BlockCopy(data, 0, bytes, MessageHeader.HeaderSize, data.Length);
                
            }

            isInitialized = true;
        }
        /// <summary>
        /// Adds data to an initialized message.  The user needs to call InitializeBody first (or create this object with the FromIncoming method).
        /// </summary>
        /// <param name="data">The byte array for the incoming data</param>
        /// <param name="startingIndex">Where in the given array to start (and how far to move the pointer as the number of bytes read)</param>
        /// <returns>Returns the number of bytes read from the byte array for incoming data</returns>
        public int AddIncomingData(byte[] data, int startingIndex = 0)
        {
            if (!isInitialized || bytes == null)
            {
                throw new Exception("Message is not initialized to add incoming data");
            }

            int bytesToRead = data.Length - startingIndex;
            if (bytesToRead > ReceiveBytesRemaining)
            {
                bytesToRead = ReceiveBytesRemaining;
            }

            Buffer.BlockCopy(data, startingIndex, bytes, bytesReceived, bytesToRead);

            this.bytesReceived += bytesToRead;

            return bytesToRead;
        }

        public bool WriteOutgoingData(int initialOffset, SocketAsyncEventArgs e, int bytesTransferred)
        {
            sentPointer += bytesTransferred;
            int remainingBytes = bytes.Length - sentPointer;
            int dataToRead = remainingBytes;
            if (dataToRead > SocketConstants.BufferSize)
                dataToRead = SocketConstants.BufferSize;

            Buffer.BlockCopy(bytes, sentPointer, e.Buffer, initialOffset, dataToRead);
            e.SetBuffer(initialOffset, dataToRead);
            return true;
        }

        public int WriteOutgoingData(ByteBuffer buf)
        {
            if (bytes.Length > buf.Count)
            {
                throw new ArgumentException("Buffer is too small for message");
            }

            BytesEx.BlockCopy(bytes, 0, buf, 0, bytes.Length);
            return bytes.Length;
        }

        public bool IsSendComplete(int bytesTransferred)
        {
            return ((sentPointer + bytesTransferred) >= Header.TotalSize);   
        }
    }   

}

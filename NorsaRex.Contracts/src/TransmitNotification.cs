/*
 * Serializes one voice packet by hand instead of through protobuf attributes, together with its
 * sender, sequence number and timestamp. ToMessage writes a 20-byte little-endian header followed
 * by the audio bytes. ParseMessage reads the same layout back and rejects bodies whose declared
 * length does not exactly match the bytes present.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Dratavo.SocketInterface;
using Dratavo.SocketMessages;

namespace NorsaRex.Contracts
{
    public class TransmitNotification : Contract<TransmitNotification>
    {
        /// <summary>
        /// Header layout: sender ID at bytes 0-3, sequence number at 4-7, timestamp at 8-15 and
        /// data length at 16-19, so the voice bytes start at offset 20.
        /// </summary>
        public const int FixedSize = 4 + 4 + 8 + 4;

        public int SenderID { get; set; }

        public uint SequenceNumber { get; set; }

        public long Timestamp { get; set; }

        public int VoiceDataLength { get; set; }

        public byte[] VoiceData { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Message ToMessage(int sessionID = 0, SymmetricAlgorithm encryptionAlgorithm = null)
        {
            // The length is taken from the array so the written header always matches the bytes
            // copied; VoiceData must be non-null here.
            this.VoiceDataLength = this.VoiceData.Length;

            var buffer = new byte[
                /*Sender ID*/ 4 + 
                /*Sequence number*/ 4 + 
                /*Timestamp*/ 8 + 
                /*Data length*/ 4 + 
                this.VoiceData.Length];

            buffer.SetBytesLE(this.SenderID, 0);
            buffer.SetBytesLE(this.SequenceNumber, 4);
            buffer.SetBytesLE(this.Timestamp, 8);
            buffer.SetBytesLE(this.VoiceDataLength, 16);
            Buffer.BlockCopy(this.VoiceData, 0, buffer, FixedSize, this.VoiceData.Length);
            return Message.FromOutgoing(sessionID, buffer, MessageType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ParseMessage(Message message)
        {
            var body = message.GetBody();
            if (body.Length < FixedSize)
            {
                throw new ContractParserException("The data array was too small: " + body.Length);
            }

            this.SenderID = body.ToInt32LE(0);
            this.SequenceNumber = body.ToUInt32LE(4);
            this.Timestamp = body.ToInt64LE(8);
            this.VoiceDataLength = body.ToInt32LE(16);
            // The declared length must equal exactly the bytes after the header; for example, a
            // 120-byte body must declare 100, and any other value, including a negative one, is
            // rejected.
            if (this.VoiceDataLength < 0 || this.VoiceDataLength != body.Length - FixedSize)
            {
                throw new ContractParserException("The data array was different than expected: " + this.VoiceDataLength);
            }

            this.VoiceData = new byte[this.VoiceDataLength];
            Buffer.BlockCopy(body, FixedSize, this.VoiceData, 0, this.VoiceDataLength);
        }
    }
}

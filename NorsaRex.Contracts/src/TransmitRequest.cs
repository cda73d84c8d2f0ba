/*
 * Serializes one voice packet by hand, with a loopback flag and a sequence number. ToMessage
 * writes a 9-byte little-endian header followed by the audio bytes. ParseMessage reads the header
 * back, caps the payload at 1024 bytes and requires an exact length match. Validate rejects empty
 * payloads.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Dratavo.SocketInterface;
using Dratavo.SocketMessages;

namespace NorsaRex.Contracts
{
    public class TransmitRequest : Contract<TransmitRequest>
    {
        /// <summary>
        /// Header layout: loopback flag at byte 0, sequence number at bytes 1-4 and data length at
        /// 5-8, so the voice bytes begin at offset 9.
        /// </summary>
        public const int FixedSize = 1 + 4 + 4;

        public bool LoopbackEnabled { get; set; }

        public uint SequenceNumber { get; set; }

        public int VoiceDataLength { get; set; }

        public byte[] VoiceData { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Message ToMessage(int sessionID = 0, SymmetricAlgorithm encryptionAlgorithm = null)
        {
            // The length is taken from the array so the header and payload always agree; VoiceData
            // must not be null here.
            this.VoiceDataLength = this.VoiceData.Length;

            var buffer = new byte[
                /*Loopback flag*/ 1 + 
                /*Sequence number*/ 4 + 
                /*Data length*/ 4 + 
                this.VoiceData.Length];

            buffer.SetBytesLE(this.LoopbackEnabled, 0);
            buffer.SetBytesLE(this.SequenceNumber, 1);
            buffer.SetBytesLE(this.VoiceDataLength, 1 + 4);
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

            this.LoopbackEnabled = body.ToBooleanLE(0);
            this.SequenceNumber = body.ToUInt32LE(1);
            this.VoiceDataLength = body.ToInt32LE(1 + 4);
            // This caps the declared length before anything is allocated, so a declared 5000 fails
            // even if the body really holds 5009 bytes. A negative value passes this check but
            // fails the next one, because the body is at least 9 bytes long.
            if (this.VoiceDataLength > 1024)
            {
                throw new ContractParserException("An invalid data length size was received: " + this.VoiceDataLength);
            }

            // For example, a declared length of 100 requires a body of exactly 109 bytes.
            if (body.Length != FixedSize + this.VoiceDataLength)
            {
                throw new ContractParserException("The data array was different than expected: " + this.VoiceDataLength);
            }

            this.VoiceData = new byte[this.VoiceDataLength];
            Buffer.BlockCopy(body, FixedSize, this.VoiceData, 0, this.VoiceDataLength);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Validate()
        {
            // A zero-length payload parses without error but still fails validation here.
            return this.VoiceDataLength > 0 && this.VoiceData != null;
        }
    }
}

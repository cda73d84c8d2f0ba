/*
 * Event data for recorded audio: the sender's byte array and the number of bytes recorded in it.
 */
using System;

namespace EvtaZa.Common
{
    // -----------------------------------------------------------------------
    public class WaveInEventArgs
        : EventArgs
    {
        // =======================================================================
        private readonly byte[] buffer;
        private readonly int bytes;

        // =======================================================================
        public WaveInEventArgs(
            byte[] buffer,
            int bytes )
        {
            // The array is stored by reference, not copied, so if the sender reuses it for the
            // next chunk, a late handler sees the new data through Buffer.
            this.buffer = buffer;
            this.bytes = bytes;
        }

        // =======================================================================
        public byte[] Buffer
        {
            get
            {
                return this.buffer;
            }
        }

        // =======================================================================
        public int BytesRecorded
        {
            get
            {
                return this.bytes;
            }
        }
    }
}

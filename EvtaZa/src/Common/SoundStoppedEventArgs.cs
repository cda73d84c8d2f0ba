/*
 * Event data for a stopped sound device, naming the device and, optionally, the exception that
 * stopped it.
 */
using System;

namespace EvtaZa.Common
{
    // -----------------------------------------------------------------------
    public class SoundStoppedEventArgs
        : EventArgs
    {
        // =======================================================================
        public DateTime BufferTimeoutTimestamp { get; private set; }
        public bool IsBufferTimeout { get; private set; }
        public string DeviceID { get; private set; }
        public Exception Exception { get; private set; }

        // =======================================================================
        public SoundStoppedEventArgs( string deviceID, Exception ex = null,
            DateTime? bufferTimeoutTimestamp = null )
            : base()
        {
            this.DeviceID = deviceID;
            // IsBufferTimeout is true only when a timestamp is passed. Otherwise
            // BufferTimeoutTimestamp stays at default(DateTime), so check the flag before using
            // the time.
            if ( bufferTimeoutTimestamp.HasValue )
            {
                this.IsBufferTimeout = true;
                this.BufferTimeoutTimestamp = bufferTimeoutTimestamp.Value;
            }
            this.Exception = ex;
        }
    }
}

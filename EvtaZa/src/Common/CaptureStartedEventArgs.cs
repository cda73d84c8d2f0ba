/*
 * Event data for the start of capture. The stopwatch starts when the args are constructed, so its
 * elapsed time measures how long has passed since then.
 */
using System;
using System.Diagnostics;

namespace EvtaZa.Common
{
    // -----------------------------------------------------------------------
    public class CaptureStartedEventArgs
        : EventArgs
    {
        // =======================================================================
        public Stopwatch Timer { get; private set; }

        // =======================================================================
        public CaptureStartedEventArgs()
            : base()
        {
            this.Timer = Stopwatch.StartNew();
        }
    }
}

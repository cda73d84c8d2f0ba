/*
 * Event data reporting a computed clock skew as a whole number of milliseconds, fixed at
 * construction.
 */
using System;

namespace EvtaZa.Common
{
    public class SkewCalculatedEventArgs
        : EventArgs
    {
        // =======================================================================
        public int SkewMilliseconds { get; private set; }

        // =======================================================================
        public SkewCalculatedEventArgs( int skewMilliseconds )
            : base()
        {
            this.SkewMilliseconds = skewMilliseconds;
        }
    }
}

/*
 * Exception carrying a numeric error code and an HResults value. Its HResult property hides the
 * base Exception.HResult with the HResults type.
 */
using System;
using System.Runtime.InteropServices;

namespace EvtaZa.Common
{
    // -----------------------------------------------------------------------
    public class HResultException
        : Exception
    {
        // =======================================================================
        public int ErrorCode { get; private set; }
        public new HResults HResult { get; private set; }
        public static readonly Type t_HResults = typeof( HResults );

        // =======================================================================
        public HResultException( COMException ex )
            : base( ex.Message, ex )
        {
            this.ErrorCode = ex.ErrorCode;
            this.HResult = (HResults)ex.ErrorCode;
        }
    }
}

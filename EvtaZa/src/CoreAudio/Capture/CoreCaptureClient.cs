/*
 * Wraps a Core Audio capture client COM interface, forwarding each call to it while also
 * implementing that interface itself. The int-returning methods pass the HRESULT straight back.
 * GetBufferEx and the parameterless GetNextPacketSize turn a failure HRESULT into an exception,
 * and the IntPtr overloads return only the data pointer and drop the status code. A read follows
 * the interface's protocol: GetBuffer yields a packet of frames, then ReleaseBuffer is called with
 * the number of frames consumed. Dispose releases the COM object once.
 */
namespace EvtaZa.CoreAudio.Capture
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using EvtaZa.Common;
    using EvtaZa.CoreAudio.Interfaces;

    public class CoreCaptureClient : IDisposable, IAudioCaptureClient
    {
        private IAudioCaptureClient captureClient;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal CoreCaptureClient(IAudioCaptureClient captureClient)
        {
            this.captureClient = captureClient;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IntPtr GetBuffer(out uint numFramesToRead, out AUDCLNT_BUFFERFLAGS bufferFlags, out ulong devicePosition, out ulong qpcPosition)
        {
            IntPtr pData;
            GetBuffer(out pData, out numFramesToRead, out bufferFlags, out devicePosition, out qpcPosition);
            return pData;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IntPtr GetBuffer(out uint numFramesToRead, out AUDCLNT_BUFFERFLAGS bufferFlags)
        {
            IntPtr pData;
            ulong devicePosition, qpcPosition;
            GetBuffer(out pData, out numFramesToRead, out bufferFlags, out devicePosition, out qpcPosition);
            return pData;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetBufferEx(out IntPtr dataPointer, out uint numFramesToRead, out AUDCLNT_BUFFERFLAGS bufferFlags)
        {
            try
            {
                ulong pos;
                ulong qPos;
                // ThrowExceptionForHR throws a COMException for a failure HRESULT and does nothing
                // for a success code. The catch below rewraps that COMException as
                // HResultException, so callers see a single exception type.
                Marshal.ThrowExceptionForHR(GetBuffer(
                    out dataPointer, out numFramesToRead, out bufferFlags, out pos, out qPos));
            }
            catch (COMException e)
            {
                throw new HResultException(e);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetBuffer(
            out IntPtr dataPointer,
            out uint frameCount,
            out AUDCLNT_BUFFERFLAGS bufferStatus,
            [Optional] out ulong devicePosition,
            [Optional] out ulong counterPosition)
        {
             return captureClient.GetBuffer(
                 out dataPointer, out frameCount, out bufferStatus, out devicePosition, out counterPosition);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public uint GetNextPacketSize()
        {
            uint packetSize;
            // This is the frame count of the next packet; per the interface, zero means no packet
            // is waiting yet.
            Marshal.ThrowExceptionForHR(GetNextPacketSize(out packetSize));
            return packetSize;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetNextPacketSize(out uint frameCount)
        {
            return captureClient.GetNextPacketSize(out frameCount);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int ReleaseBuffer(uint frameCount)
        {
            return captureClient.ReleaseBuffer(frameCount);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int ReleaseBufferEx(uint frameCount)
        {
            return captureClient.ReleaseBuffer(frameCount);
        }

#region IDisposable interface
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Dispose(bool disposing)
        {
            // The COM reference is released only on the explicit Dispose path, and a finalizer run
            // passes false and leaves it untouched. Nulling the field makes repeat Dispose calls
            // no-ops, after which the forwarding methods throw NullReferenceException.
            if (disposing && captureClient != null)
            {
                ComObject.Release(this.captureClient);
                captureClient = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        ~CoreCaptureClient()
        {
            Dispose(false);
        }
#endregion
    }
}

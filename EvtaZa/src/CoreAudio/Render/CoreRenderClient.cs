/*
 * Wraps a COM render-buffer interface and implements the same interface, so it can stand in
 * wherever the raw one is expected. The int-returning GetBuffer and ReleaseBuffer pass the HRESULT
 * through unchanged. The Ex variants turn a failing HRESULT into an exception and rewrap any
 * COMException as HResultException. Dispose releases the wrapped object once and clears the field.
 */
using System;
using EvtaZa.CoreAudio.Interfaces;
using EvtaZa.Common;
using System.Runtime.InteropServices;

namespace EvtaZa.CoreAudio.Render
{
    public class CoreRenderClient
        : IDisposable, IAudioRenderClient
    {
        private IAudioRenderClient renderclient;

        public CoreRenderClient(IAudioRenderClient renderClient)
        {
            this.renderclient = renderClient;
        }

        /// <summary>
        /// Routed through GetBufferEx, so a failure throws instead of returning a code, and only
        /// the pointer comes back.
        /// </summary>
        public IntPtr GetBuffer(uint frameCount)
        {
            IntPtr dataPtr;
            GetBufferEx(frameCount, out dataPtr);
            return dataPtr;
        }
        public int GetBuffer(uint frameCount, out IntPtr dataPointer)
        {
            return renderclient.GetBuffer(frameCount, out dataPointer);
        }
        public void GetBufferEx(uint frameCount, out IntPtr dataPointer)
        {
            try
            {
                // Marshal.ThrowExceptionForHR throws only for failure (negative) HRESULTs, so
                // success codes fall through silently.
                Marshal.ThrowExceptionForHR(GetBuffer(frameCount, out dataPointer));
            }
            catch (COMException e)
            {
                // Only COMException is rewrapped; HRESULTs that ThrowExceptionForHR maps to other
                // exception types, such as OutOfMemoryException, propagate unchanged.
                throw new HResultException(e);
            }
        }
        public int ReleaseBuffer(uint frameCount, uint bufferFlag)
        {
            return renderclient.ReleaseBuffer(frameCount, bufferFlag);
        }
        public void ReleaseBufferEx(uint frameCount, uint bufferFlag)
        {
            try
            {
                Marshal.ThrowExceptionForHR(ReleaseBuffer(frameCount, bufferFlag));
            }
            catch (COMException e)
            {
                throw new HResultException(e);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The finalizer passes false, so the COM object is never released from the finalizer
            // thread. The null check makes a second Dispose a no-op.
            if (disposing && renderclient != null)
            {
                ComObject.Release(renderclient);
                renderclient = null;
            }
        }

        ~CoreRenderClient()
        {
            Dispose(false);
        }
    }
}

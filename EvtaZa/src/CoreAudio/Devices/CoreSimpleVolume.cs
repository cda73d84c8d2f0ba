/*
 * Wraps a Core Audio simple-volume COM interface, exposing the session's master level and mute
 * state as properties and as setter methods that accept an event context. Every call first reads
 * the interface field into a local. When it is null after Dispose, getters return 0 or false, and
 * setters log a warning and return. Failure HRESULTs from the interface are thrown as exceptions
 * via ThrowExceptionForHR.
 */
namespace EvtaZa.CoreAudio.Devices
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using EvtaZa.CoreAudio.Interfaces;
    using Dratavo.Logging;

    public class CoreSimpleVolume : IDisposable
    {
        ISimpleAudioVolume audioVolume;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal CoreSimpleVolume(
            ISimpleAudioVolume simpleVolume)
        {
            this.audioVolume = simpleVolume;
        }

        public float MasterVolume
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                ISimpleAudioVolume audioVolume = this.audioVolume;
                if (audioVolume == null) return 0f;
                float retArg;
                Marshal.ThrowExceptionForHR(audioVolume.GetMasterVolume(out retArg));
                return retArg;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Forwards with an empty Guid as the event context, the same as calling
                // SetMasterVolume with its default.
                SetMasterVolume(value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetMasterVolume(
            float levelNorm,
            Guid eventContext = default(Guid))
        {
            ISimpleAudioVolume audioVolume = this.audioVolume;
            if (audioVolume == null)
            {
                Logger.Warn("Suppressing call to null instance.");
                return;
            }
            // The level is not range-checked here, so if the interface rejects it, the returned
            // failure HRESULT becomes an exception. The event context is passed through unchanged.
            Marshal.ThrowExceptionForHR(audioVolume.SetMasterVolume(levelNorm, eventContext));
        }

        public bool IsMuted
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                ISimpleAudioVolume audioVolume = this.audioVolume;
                if (audioVolume == null) return false;
                bool retArg;
                Marshal.ThrowExceptionForHR(audioVolume.GetMute(out retArg));
                return retArg;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Forwards with an empty Guid as the event context, matching SetMute's default.
                SetMute(value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetMute(
            bool isMuted,
            Guid eventContext = default(Guid))
        {
            ISimpleAudioVolume audioVolume = this.audioVolume;
            if (audioVolume == null)
            {
                Logger.Warn("Suppressing call to null instance.");
                return;
            }
            Marshal.ThrowExceptionForHR(audioVolume.SetMute(isMuted, eventContext));
        }

#region IDisposable interface

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Dispose(
            bool disposing)
        {
            // Releases the COM reference only on the explicit Dispose path; the finalizer passes
            // false, so it never touches the interface. Clearing the field makes later Dispose
            // calls no-ops and switches members to their null fallbacks.
            if (disposing && this.audioVolume != null)
            {
                ComObject.Release(this.audioVolume);
                this.audioVolume = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        ~CoreSimpleVolume()
        {
            Dispose(false);
        }
#endregion
    }
}

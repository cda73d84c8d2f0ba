/*
 * Adapts a CoreSimpleVolume to the IVolumeController interface, forwarding volume and mute reads
 * and writes to it. Once Dispose clears the wrapped instance, getters fall back to 0 and false,
 * and setters log a warning instead of throwing. The ownership flag given at construction decides
 * whether Dispose also disposes the wrapped volume.
 */
namespace EvtaZa.Adapters
{
    using EvtaZa.CoreAudio.Devices;
    using EvtaZa.Common.Interfaces;
    using System;
    using System.Runtime.CompilerServices;

    sealed class SimpleVolumeController : IVolumeController, IDisposable
    {
        CoreSimpleVolume coreVolume;
        /// <summary>
        /// When false, the caller keeps ownership and must dispose the CoreSimpleVolume itself, and
        /// Dispose here only drops the reference.
        /// </summary>
        readonly bool ownsVolume;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal SimpleVolumeController(CoreSimpleVolume volume, bool ownsVolume = true)
        {
            this.coreVolume = volume;
            this.ownsVolume = ownsVolume;
        }

        public float Volume
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The field is read once, so the null check and the call use the same reference
                // even if Dispose clears the field in between.
                CoreSimpleVolume coreVolume = this.coreVolume;
                return coreVolume == null
                    ? 0f
                    : coreVolume.MasterVolume;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                CoreSimpleVolume coreVolume = this.coreVolume;
                if (coreVolume != null)
                {
                    coreVolume.MasterVolume = value;
                    return;
                }
                Dratavo.Logging.Logger.Warn("Suppressing call to null instance.");
            }
        }

        public bool IsMuted
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                CoreSimpleVolume coreVolume = this.coreVolume;
                return coreVolume != null
                    ? coreVolume.IsMuted
                    : false;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                CoreSimpleVolume coreVolume = this.coreVolume;
                if (coreVolume != null)
                {
                    coreVolume.IsMuted = value;
                    return;
                }
                Dratavo.Logging.Logger.Warn("Suppressing call to null instance.");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // Null check the field to allow a cleanup (dispose) to be idempotent.
            if (coreVolume != null)
            {
                if (ownsVolume)
                {
                    coreVolume.Dispose();
                }

                // The field is cleared whether or not it was owned, so a second Dispose does
                // nothing and later property calls take the null fallback.
                coreVolume = null;
            }
        }
    }
}

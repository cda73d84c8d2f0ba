namespace EvtaZa.CoreAudio.Devices
{
    using EvtaZa.Common.Interfaces;
    using System;

    /// <summary>
    /// An endpoint's volume as an IVolumeController; disposes the endpoint volume when it owns it.
    /// </summary>
    sealed class EndpointVolumeController : IVolumeController, IDisposable
    {
        CoreAudioEndpointVolume endpointVolume;
        readonly bool ownsVolume;

        internal EndpointVolumeController(CoreAudioEndpointVolume volume, bool ownsVolume = true)
        {
            this.endpointVolume = volume;
            this.ownsVolume = ownsVolume;
        }

        public float Volume
        {
            get
            {
                CoreAudioEndpointVolume endpointVolume = this.endpointVolume;
                return endpointVolume == null ? 0f : endpointVolume.MasterVolumeLevelScalar;
            }
            set
            {
                CoreAudioEndpointVolume endpointVolume = this.endpointVolume;
                if (endpointVolume != null)
                {
                    endpointVolume.MasterVolumeLevelScalar = value;
                    return;
                }
                Dratavo.Logging.Logger.Warn("Suppressing call to null instance.");
            }
        }

        public bool IsMuted
        {
            get
            {
                CoreAudioEndpointVolume endpointVolume = this.endpointVolume;
                return endpointVolume != null ? endpointVolume.Mute : false;
            }
            set
            {
                CoreAudioEndpointVolume endpointVolume = this.endpointVolume;
                if (endpointVolume != null)
                {
                    endpointVolume.Mute = value;
                    return;
                }
                Dratavo.Logging.Logger.Warn("Suppressing call to null instance.");
            }
        }

        public void Dispose()
        {
            if (endpointVolume != null)
            {
                if (ownsVolume)
                {
                    endpointVolume.Dispose();
                }

                endpointVolume = null;
            }
        }
    }
}

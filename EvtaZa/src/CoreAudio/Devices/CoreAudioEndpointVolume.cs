namespace EvtaZa.CoreAudio.Devices
{
    using System;
    using System.Runtime.InteropServices;
    using EvtaZa.CoreAudio.Interfaces;
    using Dratavo.Logging;

    /// <summary>
    /// An endpoint's master volume (0..1) and mute.
    /// </summary>
    public class CoreAudioEndpointVolume : IDisposable
    {
        IAudioEndpointVolume endpointVolume;

        internal CoreAudioEndpointVolume(IAudioEndpointVolume endpointVolume)
        {
            this.endpointVolume = endpointVolume;
        }

        public float MasterVolumeLevelScalar
        {
            get
            {
                IAudioEndpointVolume endpointVolume = this.endpointVolume;
                if (endpointVolume == null) return 0f;
                float retArg;
                Marshal.ThrowExceptionForHR(endpointVolume.GetMasterVolumeLevelScalar(out retArg));
                return retArg;
            }
            set
            {
                IAudioEndpointVolume endpointVolume = this.endpointVolume;
                if (endpointVolume == null)
                {
                    Logger.Warn("Suppressing call to null instance.");
                    return;
                }
                Marshal.ThrowExceptionForHR(endpointVolume.SetMasterVolumeLevelScalar(value, Guid.Empty));
            }
        }

        public bool Mute
        {
            get
            {
                IAudioEndpointVolume endpointVolume = this.endpointVolume;
                if (endpointVolume == null) return false;
                bool retArg;
                Marshal.ThrowExceptionForHR(endpointVolume.GetMute(out retArg));
                return retArg;
            }
            set
            {
                IAudioEndpointVolume endpointVolume = this.endpointVolume;
                if (endpointVolume == null)
                {
                    Logger.Warn("Suppressing call to null instance.");
                    return;
                }
                Marshal.ThrowExceptionForHR(endpointVolume.SetMute(value, Guid.Empty));
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && this.endpointVolume != null)
            {
                ComObject.Release(this.endpointVolume);
                this.endpointVolume = null;
            }
        }

        ~CoreAudioEndpointVolume()
        {
            Dispose(false);
        }
    }

    /// <summary>
    /// An endpoint's peak meter.
    /// </summary>
    public class CoreMeterInfo : IDisposable
    {
        IAudioMeterInformation meterInformation;

        internal CoreMeterInfo(IAudioMeterInformation meterInformation)
        {
            this.meterInformation = meterInformation;
        }

        public float PeakValue
        {
            get
            {
                IAudioMeterInformation meterInformation = this.meterInformation;
                if (meterInformation == null) return 0f;
                float retArg;
                Marshal.ThrowExceptionForHR(meterInformation.GetPeakValue(out retArg));
                return retArg;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && this.meterInformation != null)
            {
                ComObject.Release(this.meterInformation);
                this.meterInformation = null;
            }
        }

        ~CoreMeterInfo()
        {
            Dispose(false);
        }
    }
}

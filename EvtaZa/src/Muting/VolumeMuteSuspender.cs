/*
 * Lifts a device's mute for a while and later puts it back. Suspend unmutes only if the device was
 * muted and remembers that it did, and Resume re-mutes only when Suspend did the unmuting. Each
 * call gets a fresh volume controller from the supplied factory and disposes it, and any failure
 * is logged rather than thrown.
 */
using EvtaZa.Common.Interfaces;
using Dratavo.Logging;
using EvtaZa.Common.Properties;
using System;

namespace EvtaZa.Muting
{
    // -----------------------------------------------------------------------
    internal sealed class VolumeMuteSuspender
    {
        private readonly Func<IVolumeController> acquire;
        bool wasMuted = false;

        // =======================================================================
        public VolumeMuteSuspender(Func<IVolumeController> getter)
        {
            acquire = getter;
        }

        // =======================================================================
        public void Suspend()
        {
            // The flag is reset first, so a second Suspend before Resume finds the device already
            // unmuted, and Resume then leaves it unmuted; pair each Suspend with one Resume.
            wasMuted = false;
            try
            {
                using (IVolumeController volumeController = acquire())
                {
                    if (volumeController.IsMuted)
                    {
                        volumeController.IsMuted = false;
                        wasMuted = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, CasStrings._070_FailedToUnmuteAudioDevice);
            }
        }

        // =======================================================================
        public void Resume()
        {
            try
            {
                using (IVolumeController volumeController = acquire())
                {
                    if (wasMuted)
                    {
                        volumeController.IsMuted = true;
                        wasMuted = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, CasStrings._071_FailedToMuteAudioDevice);
            }
        }
    }
}

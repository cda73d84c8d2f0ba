/*
 * Defines what a device client provides. It raises five events, for devices that appear, vanish,
 * change state, change default or change a property. It lists devices filtered by direction and
 * active state, and returns the default capture and render devices. It also reads or sets a
 * device's volume and mute, and hands out volume controllers.
 */
using System;
using System.Collections.Generic;
using EvtaZa.Common;
using EvtaZa.Common.Interfaces;

namespace EvtaZa.RalroRen.Interfaces
{
    /// <summary>
    /// A system's audio devices as the device manager sees them: lists, defaults, volumes and
    /// change notifications.
    /// </summary>
    public interface IDratavoDeviceClient
    {
        event EventHandler<ClientNotificationArgs> DeviceAdded;
        event EventHandler<ClientNotificationArgs> DeviceRemoved;
        event EventHandler<ClientNotificationArgs> DeviceStateChanged;
        event EventHandler<ClientNotificationArgs> DeviceDefaultChanged;
        /// <summary>
        /// Property changes use the derived args type, so handlers also receive the changed
        /// PropertyKey.
        /// </summary>
        event EventHandler<ClientNotificationPropertyArgs> DevicePropertyChanged;

        IEnumerable<AudioDeviceInfo> GetAllDevices();
        IEnumerable<AudioDeviceInfo> GetAllActiveDevices();
        IEnumerable<AudioDeviceInfo> GetAllRenderDevices();
        IEnumerable<AudioDeviceInfo> GetAllCaptureDevices();
        IEnumerable<AudioDeviceInfo> GetActiveCaptureDevices();
        IEnumerable<AudioDeviceInfo> GetActiveRenderDevices();
        AudioDeviceInfo GetDefaultCaptureDevice();
        AudioDeviceInfo GetDefaultRenderDevice();

        /// <summary>
        /// Volumes are returned as floats; this contract sets no range for them.
        /// </summary>
        float GetPeakVolume(AudioDeviceInfo deviceInfo);
        float GetMasterVolume(AudioDeviceInfo deviceInfo);
        void SetMasterVolume(AudioDeviceInfo deviceInfo, float volume);
        void SetMuteState(AudioDeviceInfo deviceInfo, bool mute);
        IVolumeController GetDeviceVolumeController(AudioDeviceInfo deviceInfo);
        IVolumeController GetSessionVolumeController(AudioDeviceInfo deviceInfo);

        void DisposeClient();
    }
}

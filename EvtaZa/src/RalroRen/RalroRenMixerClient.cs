using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Timers;
using EvtaZa.AudioMixer;
using EvtaZa.Common;
using EvtaZa.Common.Interfaces;
using EvtaZa.RalroRen.Interfaces;
using EvtaZa.RalroRen.Structures;

namespace EvtaZa.RalroRen
{
    /// <summary>
    /// WinMM API based audio client.
    /// </summary>
    public class RalroRenMixerClient : IDratavoDeviceClient, IDisposable
    {
        private Timer _deviceTimer;
        private AudioMixerClient _client;
        private AudioMixerSnapshot _lastSnapshot;

        /// <summary>
        /// Occurs when [Device added].
        /// </summary>
        public event EventHandler<ClientNotificationArgs> DeviceAdded;

        /// <summary>
        /// Occurs when [Device removed].
        /// </summary>
        public event EventHandler<ClientNotificationArgs> DeviceRemoved;

        /// <summary>
        /// Occurs when [Device state changed].
        /// </summary>
        public event EventHandler<ClientNotificationArgs> DeviceStateChanged;

        /// <summary>
        /// Occurs when [Device default changed].
        /// </summary>
        public event EventHandler<ClientNotificationArgs> DeviceDefaultChanged;

        /// <summary>
        /// Occurs when [Device property changed].
        /// </summary>
        public event EventHandler<ClientNotificationPropertyArgs> DevicePropertyChanged;

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            Initialize(0);
        }

        /// <summary>
        /// Initializes the specified polling interval.
        /// </summary>
        /// <param name="pollingInterval">The polling interval.</param>
        public void Initialize(int pollingInterval)
        {
            _client = new AudioMixerClient();

            _client.Initialize();

            if (pollingInterval > 0)
            {
                _lastSnapshot = CreateSnapshot();
                _deviceTimer = new Timer(pollingInterval);
                _deviceTimer.AutoReset = false;
                _deviceTimer.Elapsed += Tick;
                _deviceTimer.Start();
            }
        }

        private void Tick(object sender, ElapsedEventArgs e)
        {
            ((Timer)sender).Stop();
            try
            {
                UpdateDevices();
            }
            finally
            {
                if (_deviceTimer != null)
                    ((Timer)sender).Start();
            }
        }

        private AudioMixerSnapshot CreateSnapshot()
        {
            return new AudioMixerSnapshot()
            {
                Devices = new List<AudioDeviceInfo>(GetAllDevices()),
                DefaultRenderDevice = GetDefaultRenderDevice(),
                DefaultCaptureDevice = GetDefaultCaptureDevice()
            };
        }
        private void UpdateDevices()
        {
            var currentSnapshot = CreateSnapshot();

            var defaultRenderChanged = currentSnapshot.DefaultRenderDevice != null
                && (_lastSnapshot.DefaultRenderDevice == null || !_lastSnapshot.DefaultRenderDevice.EpDeviceTitle.Equals(currentSnapshot.DefaultRenderDevice.Title));
            var defaultCaptureChanged = currentSnapshot.DefaultCaptureDevice != null
                && (_lastSnapshot.DefaultCaptureDevice == null || !_lastSnapshot.DefaultCaptureDevice.EpDeviceTitle.Equals(currentSnapshot.DefaultCaptureDevice.Title));

            _lastSnapshot = currentSnapshot;

            if (defaultRenderChanged)
            {
                OnDefaultDeviceChanged(currentSnapshot.DefaultRenderDevice.Flow, currentSnapshot.DefaultRenderDevice.Role, currentSnapshot.DefaultRenderDevice.DeviceID);
            }
            if (defaultCaptureChanged)
            {
                OnDefaultDeviceChanged(currentSnapshot.DefaultCaptureDevice.Flow, currentSnapshot.DefaultCaptureDevice.Role, currentSnapshot.DefaultCaptureDevice.DeviceID);
            }
        }
        /// <summary>
        /// Device state change notification; not supported by this client.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <param name="newState">The new state.</param>
        /// <exception cref="System.NotImplementedException"></exception>
        public void OnDeviceStateChanged(string deviceId, DeviceState newState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Device added notification; not supported by this client.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <exception cref="System.NotImplementedException"></exception>
        public void OnDeviceAdded(string deviceId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Device removed notification; not supported by this client.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <exception cref="System.NotImplementedException"></exception>
        public void OnDeviceRemoved(string deviceId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Called when when the default device for a specific role changes.
        /// </summary>
        /// <param name="flow">The flow.</param>
        /// <param name="deviceRole">The device role.</param>
        /// <param name="defaultDeviceId">The default device id.</param>
        public void OnDefaultDeviceChanged(DeviceFlow flow, DeviceRole deviceRole, string defaultDeviceId)
        {
            var handler = DeviceDefaultChanged;
            if (handler != null)
            {
                handler(this, new ClientNotificationArgs(flow == DeviceFlow.Render ? _lastSnapshot.DefaultRenderDevice : _lastSnapshot.DefaultCaptureDevice));
            }
        }

        /// <summary>
        /// Property value change notification; not supported by this client.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <param name="propertyKey">The property key.</param>
        /// <exception cref="System.NotImplementedException"></exception>
        public void OnPropertyValueChanged(string deviceId, PropertyKey propertyKey)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets all devices.
        /// </summary>
        /// <returns>All known devices</returns>
        public IEnumerable<AudioDeviceInfo> GetAllDevices()
        {
            int count;
            return CreateDeviceInfos(_client.GetAllDevices(out count), count);
        }

        /// <summary>
        /// Gets all capture devices.
        /// </summary>
        /// <returns>
        /// All Capture Devices
        /// </returns>
        public IEnumerable<AudioDeviceInfo> GetAllCaptureDevices()
        {
            int count;
            return CreateDeviceInfos(_client.GetAllDevices(out count)
                .Where(p => p.Flow == DeviceFlow.Capture)
                .ToArray(), count);
        }

        /// <summary>
        /// Gets all render devices.
        /// </summary>
        /// <returns>
        /// All Render Devices
        /// </returns>
        public IEnumerable<AudioDeviceInfo> GetAllRenderDevices()
        {
            int count;
            return CreateDeviceInfos(_client.GetAllDevices(out count)
                .Where(p => p.Flow == DeviceFlow.Render)
                .ToArray(), count);
        }

        /// <summary>
        /// Gets all active devices.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<AudioDeviceInfo> GetAllActiveDevices()
        {
            return GetAllDevices().Where(p => p.State == DeviceState.Active)
                .ToArray();
        }

        /// <summary>
        /// Gets all active render devices.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<AudioDeviceInfo> GetActiveRenderDevices()
        {
            return GetAllRenderDevices().Where(p => p.State == DeviceState.Active);
        }

        /// <summary>
        /// Gets all active capture devices.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<AudioDeviceInfo> GetActiveCaptureDevices()
        {
            return GetAllCaptureDevices().Where(p => p.State == DeviceState.Active);
        }

        /// <summary>
        /// Gets the default capture device.
        /// </summary>
        /// <returns>
        /// The default capture device, or null if there is none.
        /// </returns>
        public AudioDeviceInfo GetDefaultCaptureDevice()
        {
            var deviceId = AudioMixerDevice.GetWaveInId(0);
            return deviceId == -1 ? null : CreateDeviceInfo(new AudioMixerDevice(DeviceFlow.Capture, deviceId));
        }

        /// <summary>
        /// Gets the default render device.
        /// </summary>
        /// <returns>
        /// The default render device, or null if there is none.
        /// </returns>
        public AudioDeviceInfo GetDefaultRenderDevice()
        {
            var deviceId = AudioMixerDevice.GetWaveOutId(0);
            return deviceId == -1 ? null : CreateDeviceInfo(new AudioMixerDevice(DeviceFlow.Render, deviceId));
        }

        /// <summary>
        /// Gets the peak volume of the endpoint.
        /// </summary>
        /// <param name="device">The device to get the volume from.</param>
        /// <returns>
        /// The peak volume for the selected object.
        /// </returns>
        public float GetPeakVolume(AudioDeviceInfo device)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the master volume of the endpoint.
        /// </summary>
        /// <param name="deviceInfo">The device to get the volume from.</param>
        /// <returns>
        /// The master volume for the selected device.
        /// </returns>
        public float GetMasterVolume(AudioDeviceInfo deviceInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sets the master volume.
        /// </summary>
        /// <param name="deviceInfo">The device to set the volume on.</param>
        /// <param name="volume">The volume to set the device to.</param>
        public void SetMasterVolume(AudioDeviceInfo deviceInfo, float volume)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sets the mute state for the endpoint.
        /// </summary>
        /// <param name="deviceInfo">The device info.</param>
        /// <param name="mute">if set to <c>true</c> [mute].</param>
        public void SetMuteState(AudioDeviceInfo deviceInfo, bool mute)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the device volume controller for adjusting the master device volume.
        /// </summary>
        /// <param name="deviceInfo">The device info.</param>
        /// <returns>
        /// Always null; not supported by this client.
        /// </returns>
        public IVolumeController GetDeviceVolumeController(AudioDeviceInfo deviceInfo)
        {
            return null;
        }

        /// <summary>
        /// Gets the session volume controller for adjusting sessions per device.
        /// </summary>
        /// <param name="deviceInfo">The device info.</param>
        /// <returns>Always null; not supported by this client.</returns>
        public IVolumeController GetSessionVolumeController(AudioDeviceInfo deviceInfo)
        {
            return null;
        }

        /// <summary>
        /// Creates the device info.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns></returns>
        public static AudioDeviceInfo CreateDeviceInfo(AudioMixerDevice device)
        {
            return new AudioDeviceInfo()
            {
                DeviceID = device.DeviceId.ToString(CultureInfo.InvariantCulture),
                Flow = device.Flow,
                State = device.LineInfo.MixerLine.cConnections > 0 ? DeviceState.Active : DeviceState.Unknown,
                Title = device.DeviceName,
                EpDeviceTitle = device.DeviceName,
                Role = DeviceRole.Communications,
                Kind = device.LineInfo.MixerLine.dwComponentType == AudioMixerLineComponentType.DestinationSpeakers ? DeviceKind.Speakers : (device.LineInfo.MixerLine.dwComponentType == AudioMixerLineComponentType.DestinationWaveIn ? DeviceKind.Microphone : DeviceKind.Unknown)
            };
        }

        /// <summary>
        /// Creates the device infos.
        /// </summary>
        /// <param name="devices">The devices.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        public static IEnumerable<AudioDeviceInfo> CreateDeviceInfos(IEnumerable<AudioMixerDevice> devices, int count)
        {
            var infos = new List<AudioDeviceInfo>(count);
            infos.AddRange(devices.Select(CreateDeviceInfo));
            return infos;
        }

        /// <summary>
        /// Disposes the client.
        /// </summary>
        public void DisposeClient()
        {
            Dispose();
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_deviceTimer != null)
                {
                    _deviceTimer.Elapsed -= Tick;
                    _deviceTimer.Dispose();
                    _deviceTimer = null;
                }
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="RalroRenMixerClient"/> class.
        /// </summary>
        ~RalroRenMixerClient()
        {
            Dispose(false);
        }
    }
}

/*
 * Wraps a lower-level audio device client that is chosen by OS version. It forwards device
 * queries, volume and mute calls to that client and re-raises the client's notifications as this
 * object's own events, with this manager as sender. Initialize must run first: it picks the
 * client, hooks its events and caches the starting default devices. The default-device handler
 * keeps the cached Default properties current, while the other handlers only relay. Dispose
 * unhooks the handlers and releases the client.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;

using EvtaZa.Common;
using EvtaZa.Common.Interfaces;
using EvtaZa.RalroRen;
using EvtaZa.RalroRen.Interfaces;

namespace EvtaZa
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class AudioDeviceManager : RalroRenClient, IConcurrentDeviceClient, IDisposable
    {
        public event EventHandler<ClientNotificationArgs> DeviceAdded;
        public event EventHandler<ClientNotificationArgs> DeviceRemoved;
        public event EventHandler<ClientNotificationArgs> DeviceStateChanged;
        public event EventHandler<ClientNotificationArgs> DeviceDefaultChanged;
        public event EventHandler<ClientNotificationPropertyArgs> DevicePropertyChanged;

        /// <summary>
        /// Set only by Initialize, and every forwarding method below dereferences it, so none of
        /// them may be called before Initialize.
        /// </summary>
        private IDratavoDeviceClient _coreclient;

        public bool IsLegacyAudio
        {
            // True when the OS major version is below 6, in which case Initialize uses the
            // QuareLio client instead of the core client.
            get { return Environment.OSVersion.Version.Major < 6; }
        }

        /// <summary>
        /// Initialize sets the Preferred devices to the same starting values as the Defaults, and
        /// the handlers in this class never update them afterwards.
        /// </summary>
        public AudioDeviceInfo PreferredRenderDevice { get; protected set; }
        public AudioDeviceInfo PreferredCaptureDevice { get; protected set; }
        public override AudioDeviceInfo DefaultRenderDevice { get; protected set; }
        public override AudioDeviceInfo DefaultCaptureDevice { get; protected set; }

        /// <summary>
        /// On the legacy path only default-change and state notifications are hooked, so
        /// DeviceAdded, DeviceRemoved and DevicePropertyChanged are never raised from that client.
        /// </summary>
        public void Initialize()
        {
            if (IsLegacyAudio)
            {
                _coreclient = (new QuareLioClientFactory()).CreateFenlaLia();
            }
            else
            {
                _coreclient = (new RalroRenCoreClientFactory()).CreateFenlaLia();

                _coreclient.DeviceAdded += HandleDeviceAdded;
                _coreclient.DeviceRemoved += HandleDeviceRemoved;
                _coreclient.DevicePropertyChanged += HandleDevicePropertyChanged;
            }

            _coreclient.DeviceDefaultChanged += HandleDefaultDeviceChange;
            _coreclient.DeviceStateChanged += HandleDeviceStateChanged;
            
            // Both properties of each pair start out as the same instance returned by the client.
            DefaultCaptureDevice = PreferredCaptureDevice = _coreclient.GetDefaultCaptureDevice();
            DefaultRenderDevice = PreferredRenderDevice = _coreclient.GetDefaultRenderDevice();
        }

        /// <summary>
        /// Updates the cached default for the changed flow before relaying, so subscribers read the
        /// new value; a flow that is neither Capture nor Render updates nothing but is still
        /// relayed.
        /// </summary>
        private void HandleDefaultDeviceChange(object sender, ClientNotificationArgs e)
        {
            if (e.Source.Flow == DeviceFlow.Capture)
            {
                DefaultCaptureDevice = e.Source;
            }
            else if (e.Source.Flow == DeviceFlow.Render)
            {
                DefaultRenderDevice = e.Source;
            }

            // Copying the delegate first keeps a concurrent unsubscribe from nulling it between
            // the check and the call.
            var handler = DeviceDefaultChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void HandleDevicePropertyChanged(object sender, ClientNotificationPropertyArgs e)
        {
            if (DevicePropertyChanged != null)
            {
                DevicePropertyChanged(this, e);
            }
        }

        private void HandleDeviceStateChanged(object sender, ClientNotificationArgs e)
        {
            if (DeviceStateChanged != null)
            {
                DeviceStateChanged(this, e);
            }
        }

        private void HandleDeviceRemoved(object sender, ClientNotificationArgs e)
        {
            if (DeviceRemoved != null)
            {
                DeviceRemoved(this, e);
            }
        }

        private void HandleDeviceAdded(object sender, ClientNotificationArgs e)
        {
            if (DeviceAdded != null)
            {
                DeviceAdded(this, e);
            }
        }

        /// <summary>
        /// Copies the client's result into a new bag on each call, so callers get an unordered
        /// snapshot that later device changes do not alter.
        /// </summary>
        public ConcurrentBag<AudioDeviceInfo> GetAllDevices()
        {
            return new ConcurrentBag<AudioDeviceInfo>(_coreclient.GetAllDevices());
        }

        public ConcurrentBag<AudioDeviceInfo> GetAllActiveDevices()
        {
            return new ConcurrentBag<AudioDeviceInfo>(_coreclient.GetAllActiveDevices());
        }

        public ConcurrentBag<AudioDeviceInfo> GetAllRenderDevices()
        {
            return new ConcurrentBag<AudioDeviceInfo>(_coreclient.GetAllRenderDevices());
        }

        public ConcurrentBag<AudioDeviceInfo> GetAllCaptureDevices()
        {
            return new ConcurrentBag<AudioDeviceInfo>(_coreclient.GetAllCaptureDevices());
        }

        public ConcurrentBag<AudioDeviceInfo> GetActiveCaptureDevices()
        {
            return new ConcurrentBag<AudioDeviceInfo>(_coreclient.GetActiveCaptureDevices());
        }

        public ConcurrentBag<AudioDeviceInfo> GetActiveRenderDevices()
        {
            return new ConcurrentBag<AudioDeviceInfo>(_coreclient.GetActiveRenderDevices());
        }

        /// <summary>
        /// Asks the client on every call, unlike the DefaultCaptureDevice property, which holds the
        /// value cached by the handlers.
        /// </summary>
        public AudioDeviceInfo GetDefaultCaptureDevice()
        {
            return _coreclient.GetDefaultCaptureDevice();
        }

        public AudioDeviceInfo GetDefaultRenderDevice()
        {
            return _coreclient.GetDefaultRenderDevice();
        }

        /// <summary>
        /// The volume and mute calls pass the device and value straight to the client, and no
        /// checks are made here.
        /// </summary>
        public float GetPeakVolume(AudioDeviceInfo deviceinfo)
        {
            return _coreclient.GetPeakVolume(deviceinfo);
        }

        public float GetMasterVolume(AudioDeviceInfo deviceinfo)
        {
            return _coreclient.GetMasterVolume(deviceinfo);
        }

        public void SetMasterVolume(AudioDeviceInfo deviceinfo, float volume)
        {
            _coreclient.SetMasterVolume(deviceinfo, volume);
        }

        public void SetMuteState(AudioDeviceInfo deviceinfo, bool mute)
        {
            _coreclient.SetMuteState(deviceinfo, mute);
        }

        public IVolumeController GetDeviceVolumeController(AudioDeviceInfo deviceInfo)
        {
            return _coreclient.GetDeviceVolumeController(deviceInfo);
        }

        public IVolumeController GetSessionVolumeController(AudioDeviceInfo deviceInfo)
        {
            return _coreclient.GetSessionVolumeController(deviceInfo);
        }

        /// <summary>
        /// Suppressing finalization keeps the finalizer from running Dispose(false) after an
        /// explicit disposal.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only an explicit Dispose (disposing true) unhooks the handlers and releases the client.
        /// The finalizer path touches nothing, and a manager that was never initialized skips the
        /// block.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && _coreclient != null)
            {
                _coreclient.DeviceAdded -= HandleDeviceAdded;
                _coreclient.DeviceRemoved -= HandleDeviceRemoved;
                _coreclient.DeviceStateChanged -= HandleDeviceStateChanged;
                _coreclient.DeviceDefaultChanged -= HandleDefaultDeviceChange;
                _coreclient.DevicePropertyChanged -= HandleDevicePropertyChanged;

                _coreclient.DisposeClient();
            }
        }

        ~AudioDeviceManager()
        {
            Dispose(false);
        }
    }
}

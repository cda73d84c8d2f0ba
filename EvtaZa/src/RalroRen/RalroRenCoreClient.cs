/*
 * Wraps a CoreDeviceClient so that audio endpoints are exposed as AudioDeviceInfo records, its
 * device notifications are re-raised as events, and volume and mute can be read or set. Initialize
 * must be called first. It creates the inner client and subscribes private handlers, which cast
 * the raw notification values to this library's enums and call the public On... methods. Those
 * methods build event args through DetermineDeviceInfo or DetermineDevicePropertyInfo, which log
 * failures and return empty args instead of throwing. The enumeration methods pass a data flow and
 * a state mask to GetDevices and convert each IMMDevice through CreateDeviceInfos, skipping any
 * that fail. Dispose detaches the handlers and disposes the inner client.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using EvtaZa.Common;
using EvtaZa.Common.Interfaces;
using EvtaZa.CoreAudio;
using EvtaZa.CoreAudio.Interfaces;
using EvtaZa.RalroRen.Interfaces;
using Dratavo.Logging;    
using EvtaZa.CoreAudio.Devices;
using EvtaZa.RalroRen.Structures;
using EvtaZa.Adapters;
using EvtaZa.TheNewVolumeControl;

namespace EvtaZa.RalroRen
{
    public class RalroRenCoreClient : IDratavoDeviceClient, IDisposable
    {
        /// <summary>
        /// Static, so one category is shared by all instances and by the static conversion helpers
        /// below.
        /// </summary>
        private static readonly LogCategory Logger = new LogCategory("RalroRen");

        /// <summary>
        /// Stays null until Initialize runs; every member except Dispose dereferences it, so those
        /// members fail if called before Initialize.
        /// </summary>
        private CoreDeviceClient _client;

        public void Initialize()
        {
            _client = new CoreDeviceClient();
            // The inner client is initialized before the handlers below are attached to its
            // notification events.
            _client.Initialize();
            _client.CoreDeviceAdded += client_DeviceAdded;
            _client.CoreDeviceRemoved += client_DeviceRemoved;
            _client.CoreDeviceStateChanged += client_DeviceStateChanged;
            _client.CoreDeviceDefaultChanged += client_DeviceDefaultChanged;
            _client.CoreDevicePropertyChanged += _client_OnPropertyValueChanged;
        }

        #region Device Notifications

        /// <summary>
        /// Raised synchronously from the On... methods, and event args are only built when a
        /// subscriber is attached.
        /// </summary>
        public event EventHandler<ClientNotificationArgs> DeviceAdded;
        public event EventHandler<ClientNotificationArgs> DeviceRemoved;
        public event EventHandler<ClientNotificationArgs> DeviceStateChanged;
        public event EventHandler<ClientNotificationArgs> DeviceDefaultChanged;
        public event EventHandler<ClientNotificationPropertyArgs> DevicePropertyChanged;

        /// <summary>
        /// Looks the device up by id and converts it. A missing device is expected only for a
        /// removal; then the args carry a minimal record built from the id and the supplied hints.
        /// Any other lookup or conversion failure is logged, and args without a device record are
        /// returned, so subscribers are still called.
        /// </summary>
        private ClientNotificationArgs DetermineDeviceInfo(string deviceId, DeviceRole? role = null, DeviceFlow? flow = null, DeviceState? state = null, bool deviceRemoved = false)
        {
            IMMDevice device;
            try
            {
                device = _client.GetDevice(deviceId);
                if (device == null)
                {
                    // A removed device can no longer be found, so a null lookup is an error only
                    // for the other notifications; throwing here routes it to the logging catch
                    // below.
                    if (!deviceRemoved)
                        throw new Exception("Unable to find device");

                    // Role and flow fall back to Unknown and state to the zero value of
                    // DeviceState, because nothing can be read from a device that is gone.
                    return new ClientNotificationArgs(new AudioDeviceInfo
                                                          {
                                                              DeviceGuid = CreateDeviceGuid(deviceId), 
                                                              DeviceID = deviceId, 
                                                              Role = role == null ? DeviceRole.Unknown : role.Value, 
                                                              Flow = flow == null ? DeviceFlow.Unknown : flow.Value, 
                                                              State = state == null ? default(DeviceState) : state.Value
                                                          });
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to get device from client", new { Id = deviceId});
                return new ClientNotificationArgs();
            }
            
            AudioDeviceInfo info = null;
            try
            {
                // CreateDeviceInfo throws when GetId returns a failing HRESULT, and that is caught
                // here as well.
                info = CreateDeviceInfo(device, role, flow, state);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to create device info", new { Id = deviceId});
                return new ClientNotificationArgs();
            }

            return new ClientNotificationArgs(info);
        }

        /// <summary>
        /// Same lookup-and-convert path as DetermineDeviceInfo but with no removal case, and
        /// nothing is supplied, so flow and state are read from the device and role is Unknown.
        /// </summary>
        private ClientNotificationPropertyArgs DetermineDevicePropertyInfo(string deviceId, PropertyKey pkey)
        {
            IMMDevice device;
            try
            {
                device = _client.GetDevice(deviceId);
                if (device == null)
                {
                    throw new Exception("Unable to find device");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to get device from client", new { Id = deviceId });
                return new ClientNotificationPropertyArgs();
            }

            AudioDeviceInfo info = null;
            try
            {
                info = CreateDeviceInfo(device, null, null, null);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to create device info", new { Id = deviceId });
                return new ClientNotificationPropertyArgs();
            }

            return new ClientNotificationPropertyArgs(info, pkey);
        }

        public void OnDeviceStateChanged(string deviceId, DeviceState newState)
        {
            // The new state from the notification overrides the state read from the device.
            if (DeviceStateChanged != null)
                DeviceStateChanged(this, DetermineDeviceInfo(deviceId, null, null, newState));
        }

        public void OnDeviceAdded(string deviceId)
        {
            if (DeviceAdded != null)
                DeviceAdded(this, DetermineDeviceInfo(deviceId));
        }

        public void OnDeviceRemoved(string deviceId)
        {
            // Passing true lets a device that can no longer be found still produce a record built
            // from its id.
            if (DeviceRemoved != null)
                DeviceRemoved(this, DetermineDeviceInfo(deviceId, null, null, null, true));
        }

        public void OnDefaultDeviceChanged(DeviceFlow flow, DeviceRole role, string deviceId)
        {
            // Flow and role come from the notification, because CreateDeviceInfo never queries
            // role and would otherwise report Unknown.
            if (DeviceDefaultChanged != null)
                DeviceDefaultChanged(this, DetermineDeviceInfo(deviceId, role, flow));
        }

        public void OnPropertyValueChanged(string deviceId, PropertyKey propertyKey)
        {
            if (DevicePropertyChanged != null)
                DevicePropertyChanged(this, DetermineDevicePropertyInfo(deviceId, propertyKey));
        }

        #endregion 
        
        #region Devices

        public IEnumerable<AudioDeviceInfo> GetAllDevices()
        {
            int count;
            // Covers every flow and all four states; no flow is passed, so each device's flow is
            // read individually through GetDeviceFlow.
            IEnumerable<IMMDevice> devices = _client.GetDevices(EDataFlow.eAll, (uint)(DeviceState.Active | DeviceState.Disabled | DeviceState.Unplugged | DeviceState.NotPresent), out count);

            return CreateDeviceInfos(devices, count);
        }

        public IEnumerable<AudioDeviceInfo> GetAllCaptureDevices()
        {
            int count;
            IEnumerable<IMMDevice> devices = _client.GetDevices(EDataFlow.eCapture, (uint)(DeviceState.Active | DeviceState.Disabled | DeviceState.Unplugged | DeviceState.NotPresent), out count);

            // The query already restricts the flow, so it is passed on and not re-read per device,
            // while state is still read per device.
            return CreateDeviceInfos(devices, count, flow: DeviceFlow.Capture);
        }

        public IEnumerable<AudioDeviceInfo> GetAllRenderDevices()
        {
            int count;
            IEnumerable<IMMDevice> devices = _client.GetDevices(EDataFlow.eRender, (uint)(DeviceState.Active | DeviceState.Disabled | DeviceState.Unplugged | DeviceState.NotPresent), out count);

            return CreateDeviceInfos(devices, count, flow: DeviceFlow.Render);
        }

        public IEnumerable<AudioDeviceInfo> GetAllActiveDevices()
        {
            int count;
            IEnumerable<IMMDevice> devices = _client.GetDevices(EDataFlow.eAll, (uint)DeviceState.Active, out count);

            // Only active devices are requested, so the state is supplied, while flow is still
            // read per device.
            return CreateDeviceInfos(devices, count, state: DeviceState.Active);
        }

        public IEnumerable<AudioDeviceInfo> GetActiveRenderDevices()
        {
            int count;
            IEnumerable<IMMDevice> devices = _client.GetDevices(EDataFlow.eRender, (uint)DeviceState.Active, out count);

            return CreateDeviceInfos(devices, count, flow: DeviceFlow.Render, state: DeviceState.Active);
        }

        public IEnumerable<AudioDeviceInfo> GetActiveCaptureDevices()
        {
            int count;
            IEnumerable<IMMDevice> devices = _client.GetDevices(EDataFlow.eCapture, (uint)DeviceState.Active, out count);

            return CreateDeviceInfos(devices, count, flow: DeviceFlow.Capture, state: DeviceState.Active);
        }

        public AudioDeviceInfo GetDefaultCaptureDevice()
        {
            // Takes the default device for the communications role; null comes back when there is
            // none.
            IMMDevice device = _client.GetDefaultDevice(EDataFlow.eCapture, ERole.eCommunications);

            if (device != null)
                return CreateDeviceInfo(device, DeviceRole.Communications, DeviceFlow.Capture);
            return null;
        }

        public AudioDeviceInfo GetDefaultRenderDevice()
        {
            IMMDevice device = _client.GetDefaultDevice(EDataFlow.eRender, ERole.eCommunications);

            if (device != null)
                return CreateDeviceInfo(device, DeviceRole.Communications, DeviceFlow.Render);
            return null;
        }
        
        #endregion

        #region Volume Methods

        /// <summary>
        /// Reads the current peak meter value from the meter interface of the device found by id.
        /// </summary>
        public float GetPeakVolume(AudioDeviceInfo deviceInfo)
        {
            IMMDevice device = _client.GetDevice(deviceInfo.DeviceID);
            float result;
            _client.GetAudioMeterInformation(device).GetPeakValue(out result);
            return result;
        }

        public float GetMasterVolume(AudioDeviceInfo deviceInfo)
        {
            IMMDevice device = _client.GetDevice(deviceInfo.DeviceID);
            float result;
            // The scalar level is the normalized 0.0 to 1.0 value; ThrowExceptionForHR turns a
            // failing HRESULT into an exception.
            Marshal.ThrowExceptionForHR(_client.GetAudioEndpointVolume(device).GetMasterVolumeLevelScalar(out result));
            return result;
        }

        public void SetMasterVolume(AudioDeviceInfo deviceInfo, float level)
        {
            IMMDevice device = _client.GetDevice(deviceInfo.DeviceID);
            // An empty event context is passed, so the resulting volume notification carries no
            // context that identifies this caller.
            Marshal.ThrowExceptionForHR(_client.GetAudioEndpointVolume(device).SetMasterVolumeLevelScalar(level, Guid.Empty));
        }

        public void SetMuteState(AudioDeviceInfo deviceInfo, bool mute)
        {
            IMMDevice device = _client.GetDevice(deviceInfo.DeviceID);
            // Mute is set on the endpoint itself, the same interface the master volume methods
            // use.
            Marshal.ThrowExceptionForHR(_client.GetAudioEndpointVolume(device).SetMute(mute, Guid.Empty));
        }

        /// <summary>
        /// A new CoreDevice is created and initialized on each call and handed to the wrapper
        /// together with its controller, so every returned controller has its own device instance.
        /// </summary>
        public IVolumeController GetDeviceVolumeController(AudioDeviceInfo deviceInfo)
        {
            CoreDevice device = new CoreDevice();
            device.Initialize(deviceInfo.DeviceID);

            var endpointVolume = new EndpointVolumeController(device.AudioEndpointVolume, true);

            return new VolumeControllerWrapper(device, endpointVolume);
        }

        public IVolumeController GetSessionVolumeController(AudioDeviceInfo deviceInfo)
        {
            CoreDevice device = new CoreDevice();
            device.Initialize(deviceInfo.DeviceID);

            // Per the Core Audio API, an empty session GUID selects the default session, and 0
            // means a session that is not cross-process.
            var simpleVolume = new SimpleVolumeController(device.SessionManager.GetSimpleAudioVolume(Guid.Empty, 0), true);

            return new VolumeControllerWrapper(device, simpleVolume);
        }
        #endregion

        private void _client_OnPropertyValueChanged(object sender, NotificationPropertyArgs args)
        {
            // Rebuilds the key from its fmtid and pid into this library's PropertyKey type.
            OnPropertyValueChanged(args.DeviceID, new PropertyKey(args.PropertyKey.fmtid, args.PropertyKey.pid));
        }

        private void client_DeviceDefaultChanged(object sender, NotificationDefaultArgs args)
        {
            // These casts assume the library enums share their numeric values with the raw
            // notification values.
            OnDefaultDeviceChanged((DeviceFlow)args.DataFlow, (DeviceRole)args.DeviceRole, args.DeviceID);
        }

        private void client_DeviceStateChanged(object sender, NotificationStateArgs args)
        {
            OnDeviceStateChanged(args.DeviceID, (DeviceState)args.DeviceState);
        }

        private void client_DeviceRemoved(object sender, NotificationArgs args)
        {
            OnDeviceRemoved(args.DeviceID);
        }

        private void client_DeviceAdded(object sender, NotificationArgs args)
        {
            OnDeviceAdded(args.DeviceID);
        }

        /// <summary>
        /// Supplied role, flow and state override the values read from the device; role is never
        /// read, so it stays Unknown unless supplied. Format is always empty, and Fingerprint is
        /// the store's port path.
        /// </summary>
        public static AudioDeviceInfo CreateDeviceInfo(IMMDevice device, DeviceRole? role = null, DeviceFlow? flow = null, DeviceState? state = null)
        {
            var result = new AudioDeviceInfo();
            var store = CoreDeviceClient.GetPropertyStore(device);
            
            string id;
            Marshal.ThrowExceptionForHR(device.GetId(out id));

            // The store's GUID is preferred; otherwise a GUID is cut from the end of the endpoint
            // id.
            if (store.GUID != null)
            {
                result.DeviceGuid = new Guid(store.GUID);
            }   
            else
            {
                result.DeviceGuid = CreateDeviceGuid(id);
            }
            
            result.DeviceID = id;
            result.Flow = flow == null ? (DeviceFlow)CoreDeviceClient.GetDeviceFlow(device) : flow.Value;
            result.State = state == null ? (DeviceState)CoreDeviceClient.GetDeviceState(device) : state.Value;
            result.Title = store.FriendlyName;
            result.EpDeviceTitle = store.InterfaceFriendlyName;
            // The kind is parsed from the first word of the friendly name; see CreateDeviceKind.
            result.Kind = CreateDeviceKind(store.FriendlyName);
            result.Role = role == null ? DeviceRole.Unknown : role.Value;
            result.Fingerprint = store.PortPath;
            result.Format = String.Empty;

            return result;
        }

        /// <summary>
        /// Endpoint ids end in a braced GUID, which is 38 characters long, so only the last 38
        /// characters are parsed. An id of 38 characters or fewer is parsed whole, and text that
        /// does not parse gives Guid.Empty.
        /// </summary>
        private static Guid CreateDeviceGuid(string deviceId)
        {
            string guid = deviceId.Length > 38 ?
                deviceId.Substring(deviceId.Length - 38) : deviceId;
      
            Guid result;
            if (!Guid.TryParse(guid, out result))
            {
                return Guid.Empty;
            }

            return result;
        }

        public static IEnumerable<AudioDeviceInfo> CreateDeviceInfos(IEnumerable<IMMDevice> devices, int count, DeviceRole? role = null, DeviceFlow? flow = null, DeviceState? state = null)
        {
            // The count only pre-sizes the list; devices whose conversion throws are logged and
            // left out, so the result can be shorter than the count.
            var result = new List<AudioDeviceInfo>(count);

            foreach (var device in devices)
            {
                try
                {
                    var info = CreateDeviceInfo(device, role, flow, state);
                    result.Add(info);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Failure converting Immdevice to interface", null);
                }
            }

            return result;
        }

        private static DeviceKind CreateDeviceKind(string name)
        {
            DeviceKind result;

            // For a name such as "Speakers (USB Audio)", the first word "Speakers" is parsed as a
            // DeviceKind. A null or empty name leaves an empty string, which fails to parse and
            // gives Unknown.
            var words = String.IsNullOrEmpty(name) ? new string[0] : name.Split(' ');
            name = words.Length > 0 ? words[0] : string.Empty;
            // Enum.TryParse is case-sensitive here, and it also accepts a numeric first word as an
            // enum value.
            if (!Enum.TryParse(name, out result))
            {
                return DeviceKind.Unknown;
            }

            return result;
        }
        /// <summary>
        /// Calls the same Dispose as the IDisposable implementation.
        /// </summary>
        public void DisposeClient()
        {
            Dispose();
        }

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Work happens only on the explicit Dispose path; from the finalizer, disposing is false
        /// and nothing is touched, because the inner client may already have been finalized.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && _client != null)
            {
                _client.CoreDeviceAdded -= client_DeviceAdded;
                _client.CoreDeviceRemoved -= client_DeviceRemoved;
                _client.CoreDeviceStateChanged -= client_DeviceStateChanged;
                _client.CoreDeviceDefaultChanged -= client_DeviceDefaultChanged;
                _client.CoreDevicePropertyChanged -= _client_OnPropertyValueChanged;
                // The handlers are detached before the inner client is disposed.
                _client.Dispose();
            }
        }

        /// <summary>
        /// Runs only when Dispose was not called, since Dispose suppresses finalization, and it
        /// does no work here.
        /// </summary>
        ~RalroRenCoreClient()
        {
            Dispose(false);
        }
        #endregion
    }
}

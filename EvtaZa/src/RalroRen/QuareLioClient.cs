/*
 * Wraps a DirectSound client as a device client that reports audio devices as AudioDeviceInfo
 * records and can raise change events by polling. Initialize must run first, because every device
 * query goes through the DirectSound client it creates. With a positive interval, Initialize also
 * stores a first snapshot and starts a one-shot timer. Each tick builds a fresh snapshot, compares
 * it with the stored one to raise state and default-device events, and then restarts the timer.
 * Dispose stops the polling.
 */
using System;
using System.Collections.Generic;
using EvtaZa.AudioMixer;
using EvtaZa.Common;
using EvtaZa.Common.Interfaces;
using EvtaZa.RalroRen.Interfaces;
using EvtaZa.RalroRen.Structures;
using System.Linq;
using EvtaZa.DirectSound;
using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using System.Runtime.CompilerServices;

namespace EvtaZa.RalroRen
{
	/// <summary>
	/// Only the state-change and default-change events are raised here, and only from polling.
	/// </summary>
	public class QuareLioClient : IDratavoDeviceClient, IDisposable
	{
		/// <summary>
		/// Stays null when polling is off, and is set back to null by Dispose so that the elapsed
		/// handler stops restarting it.
		/// </summary>
		private Timer _pollingTimer;

		private DirectSoundClient _client;

		/// <summary>
		/// Holds the device list from the last poll, keyed by fingerprint. The event raisers read
		/// it to find the device they report.
		/// </summary>
		private DirectSoundSnapshot _snapshot;

		#region Event Linkages

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Initialize()
		{
			Initialize(0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Initialize(int pollingInterval)
		{
			_client = new DirectSoundClient();
			_client.Initialize();

			// With an interval of zero or less, no snapshot or timer is created and no events are
			// ever raised.
			if (pollingInterval > 0)
			{
				_snapshot = new DirectSoundSnapshot();
				// Devices are keyed by fingerprint. ToDictionary throws if two devices produce the
				// same fingerprint.
				_snapshot.Devices = new List<AudioDeviceInfo>(GetAllDevices()).ToDictionary(p => p.Fingerprint);
				_snapshot.DefaultRenderDevice = GetDefaultRenderDevice();
				_snapshot.DefaultCaptureDevice = GetDefaultCaptureDevice();

				_pollingTimer = new Timer(pollingInterval);
				// The timer is one-shot, so the elapsed handler restarts it after each poll and
				// polls never overlap.
				_pollingTimer.AutoReset = false;
				_pollingTimer.Elapsed += OnPollingTimerElapsed;
				_pollingTimer.Start();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnPollingTimerElapsed(object sender, ElapsedEventArgs e)
		{
			// The timer is stopped while the poll runs, in case it is still enabled.
			if (((Timer)sender).Enabled)
				((Timer)sender).Stop();

			try
			{
				PollDevices();
			}
			finally
			{
				// The finally block restarts the timer even if the poll throws, but not after
				// Dispose has cleared the field.
				if (_pollingTimer != null)
					((Timer)sender).Start();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PollDevices()
		{
			var current = new DirectSoundSnapshot();
			current.Devices = new List<AudioDeviceInfo>(GetAllDevices()).ToDictionary(p => p.Fingerprint);
			current.DefaultRenderDevice = GetDefaultRenderDevice();
			current.DefaultCaptureDevice = GetDefaultCaptureDevice();

			// Defaults are compared by Title. A current default of null never counts as a change,
			// while going from null to a device does.
			bool renderChanged = current.DefaultRenderDevice != null && (_snapshot.DefaultRenderDevice == null || !_snapshot.DefaultRenderDevice.Title.Equals(current.DefaultRenderDevice.Title));
			bool captureChanged = current.DefaultCaptureDevice != null && (_snapshot.DefaultCaptureDevice == null || !_snapshot.DefaultCaptureDevice.Title.Equals(current.DefaultCaptureDevice.Title));

			var previous = _snapshot;
			// Removals are raised while _snapshot still holds the old list, so
			// OnDeviceStateChanged can still find the device that has disappeared.
			foreach (var p in _snapshot.Devices)
				if (!current.Devices.ContainsKey(p.Key))
					OnDeviceStateChanged(p.Key, DeviceState.NotPresent);

			// Additions are raised only after the swap, because OnDeviceStateChanged looks devices
			// up in _snapshot and a new device exists only in the current list.
			_snapshot = current;

			foreach (var p in current.Devices)
				if (!previous.Devices.ContainsKey(p.Key))
					OnDeviceStateChanged(p.Key, DeviceState.Active);

			_snapshot = current;

			// These run after the swap, so OnDefaultDeviceChanged reports the new default held in
			// _snapshot.
			if (renderChanged)
				OnDefaultDeviceChanged(current.DefaultRenderDevice.Flow, current.DefaultRenderDevice.Role, current.DefaultRenderDevice.DeviceID);
			if (captureChanged)
				OnDefaultDeviceChanged(current.DefaultCaptureDevice.Flow, current.DefaultCaptureDevice.Role, current.DefaultCaptureDevice.DeviceID);
		}

		public event EventHandler<ClientNotificationArgs> DeviceAdded;

		public event EventHandler<ClientNotificationArgs> DeviceRemoved;

		public event EventHandler<ClientNotificationArgs> DeviceStateChanged;

		public event EventHandler<ClientNotificationArgs> DeviceDefaultChanged;

		public event EventHandler<ClientNotificationPropertyArgs> DevicePropertyChanged;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnDeviceStateChanged(string deviceId, DeviceState newState)
		{
			// Unknown ids are ignored silently, so no event is raised for them.
			var device = _snapshot.GetDevice(deviceId);

			if (device == null)
				return;

			// This changes the stored AudioDeviceInfo in place, so its new state is visible to
			// anyone holding it.
			device.State = newState;

			var handler = DeviceStateChanged;
			if (handler != null) handler(this, new ClientNotificationArgs(device));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnDeviceAdded(string deviceId)
		{
			throw new NotImplementedException();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnDeviceRemoved(string deviceId)
		{
			throw new NotImplementedException();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnDefaultDeviceChanged(DeviceFlow flow, DeviceRole deviceRole, string defaultDeviceId)
		{
			var handler = DeviceDefaultChanged;
			// Only the flow argument is used: Render selects the stored render default, and any
			// other flow selects the capture default.
			if (handler != null) handler(this, new ClientNotificationArgs(flow == DeviceFlow.Render ? _snapshot.DefaultRenderDevice : _snapshot.DefaultCaptureDevice));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnPropertyValueChanged(string deviceId, PropertyKey propertyKey)
		{
			throw new NotImplementedException();
		}

		#endregion

		#region Device Methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<AudioDeviceInfo> GetAllDevices()
		{
			// Both lists are built fresh on each call, with the capture devices enumerated first.
			return GetAllCaptureDevices().Union(GetAllRenderDevices());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<AudioDeviceInfo> GetAllCaptureDevices()
		{
			return CreateDeviceInfos(_client.GetAllCaptureDevices().ToArray(), DeviceFlow.Capture);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<AudioDeviceInfo> GetAllRenderDevices()
		{
			return CreateDeviceInfos(_client.GetAllRenderDevices().ToArray(), DeviceFlow.Render);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<AudioDeviceInfo> GetAllActiveDevices()
		{
			return GetActiveCaptureDevices().Union(GetActiveRenderDevices());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<AudioDeviceInfo> GetActiveRenderDevices()
		{
			// CreateDeviceInfo marks every device Active, so the active list is the same as the
			// full list.
			return GetAllRenderDevices();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<AudioDeviceInfo> GetActiveCaptureDevices()
		{
			return GetAllCaptureDevices();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AudioDeviceInfo GetDefaultCaptureDevice()
		{
			return GetDefaultCaptureDevice(_client.GetAllCaptureDevices());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AudioDeviceInfo GetDefaultCaptureDevice(IEnumerable<DirectSoundDevice> devices)
		{
			// An empty device list returns null before the mixer is queried.
			if (!devices.Any())
				return null;

			// Get deviceId
			var deviceId = AudioMixerDevice.GetWaveInId(0);
			// The mixer's name for wave device 0 is used to pick the default among the DirectSound
			// devices.
			if (deviceId == -1)
				// Not supported
				return null;

			// Get mixer device
			var mixerDevice = new AudioMixerDevice(DeviceFlow.Capture, deviceId);
			foreach (var device in devices)
				if (device.Description.StartsWith(mixerDevice.DeviceName))
					return CreateDeviceInfo(device, DeviceFlow.Capture);

			// Could not find device.. return the first one
			return CreateDeviceInfo(devices.ElementAtOrDefault(0), DeviceFlow.Capture);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AudioDeviceInfo GetDefaultRenderDevice()
		{
			return GetDefaultRenderDevice(_client.GetAllRenderDevices());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AudioDeviceInfo GetDefaultRenderDevice(IEnumerable<DirectSoundDevice> devices)
		{
			// Same lookup as the capture version, but using wave-out device 0 and Render flow.
			if (!devices.Any())
				return null;

			// Get deviceId
			var deviceId = AudioMixerDevice.GetWaveOutId(0);
			if (deviceId == -1)
				// Not supported
				return null;

			// Get mixer device
			var mixerDevice = new AudioMixerDevice(DeviceFlow.Render, deviceId);
			foreach (var device in devices)
				if (device.Description.StartsWith(mixerDevice.DeviceName))
					return CreateDeviceInfo(device, DeviceFlow.Render);

			// Could not find device.. return the first one
			return CreateDeviceInfo(devices.ElementAtOrDefault(0), DeviceFlow.Render);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public float GetPeakVolume(AudioDeviceInfo device)
		{
			throw new System.NotImplementedException();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public float GetMasterVolume(AudioDeviceInfo deviceInfo)
		{
			throw new System.NotImplementedException();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetMasterVolume(AudioDeviceInfo deviceInfo, float volume)
		{
			throw new System.NotImplementedException();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetMuteState(AudioDeviceInfo deviceInfo, bool mute)
		{
			throw new System.NotImplementedException();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IVolumeController GetDeviceVolumeController(AudioDeviceInfo deviceInfo)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IVolumeController GetSessionVolumeController(AudioDeviceInfo deviceInfo)
		{
			return null;
		}

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static AudioDeviceInfo CreateDeviceInfo(DirectSoundDevice device, DeviceFlow flow)
		{
			// The fingerprint joins the description and the GUID. For example, a device described
			// as "Speakers" gives "Speakers\" followed by the GUID text. Role is always set to
			// Communications.
			var audioDevice = new AudioDeviceInfo
			{
				DeviceGuid = device.Guid,
				DeviceID = device.ModuleName,
				Fingerprint = device.Description + "\\" + device.Guid.ToString(),
				Flow = flow,
				State = DeviceState.Active,
				EpDeviceTitle = device.Description,
				Title = device.Description,
				Role = DeviceRole.Communications,
				Kind = ParseDeviceKind(device.Description)
			};

			return audioDevice;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IEnumerable<AudioDeviceInfo> CreateDeviceInfos(IEnumerable<DirectSoundDevice> devices, DeviceFlow flow)
		{
			// Count enumerates the input once to size the list, and the loop enumerates it again.
			// The callers pass arrays.
			var infos = new List<AudioDeviceInfo>(devices.Count());
			foreach (var device in devices)
				infos.Add(CreateDeviceInfo(device, flow));

			return infos;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static DeviceKind ParseDeviceKind(string title)
		{
			DeviceKind kind;

			// Only the first space-separated word is tried as a DeviceKind name. For "Microphone
			// Array", "Microphone" is parsed. A null or empty title yields an empty word.
			string[] words = string.IsNullOrEmpty(title) ? new string[0] : title.Split(new char[] { ' ' });
			title = ((words.Length != 0) ? words[0] : string.Empty);
			// A word that names no DeviceKind member returns Unknown.
			if (!Enum.TryParse<DeviceKind>(title, out kind))
				return DeviceKind.Unknown;

			return kind;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DisposeClient()
		{
			Dispose();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			Dispose(true);
			// Suppress finalization.
			GC.SuppressFinalize(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void Dispose(bool disposing)
		{
			// The finalizer path releases nothing. Only an explicit Dispose tears down the timer.
			if (!disposing)
				return;

			if (_pollingTimer != null)
			{
				// The handler is unsubscribed before the timer is disposed, and clearing the field
				// stops a poll already running from restarting the timer.
				_pollingTimer.Elapsed -= OnPollingTimerElapsed;
				_pollingTimer.Dispose();
				_pollingTimer = null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		~QuareLioClient()
		{
			// Calls Dispose(false), which returns at once.
			Dispose(false);
		}
	}
}

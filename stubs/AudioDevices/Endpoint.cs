/*
 * Stand-in endpoint of the Windows audio device layer: one device with its id, name, flow, state,
 * volume, mute, peak level, property store, session volume, and a capture client that hands out
 * the packets queued with Capture().
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using EvtaZa.CoreAudio;
using EvtaZa.CoreAudio.Devices;
using EvtaZa.CoreAudio.Interfaces;
using NAudio.Wave;
using EvtaZa.CoreAudio.Structures;

namespace AudioDevices
{
	public sealed class Endpoint : IMMDevice, IMMEndpoint, IAudioEndpointVolume, IAudioMeterInformation, IAudioSessionManager, IPropertyStore
	{
		internal readonly ConcurrentQueue<byte[]> Packets = new ConcurrentQueue<byte[]>();

		internal Endpoint(string id, string name, EDataFlow flow, DEVICE_STATE state)
		{
			Id = id;
			Name = name;
			Flow = flow;
			State = state;
			Volume = 1f;
			// The mix format is fixed at 48 kHz, 16-bit stereo for every device, where a real
			// endpoint reports its audio engine's format.
			MixFormat = new WaveFormatExtensible(48000, 16, 2);
			Session = new SessionVolume();
		}

		public string Id { get; private set; }
		public string Name { get; internal set; }
		public EDataFlow Flow { get; private set; }
		public DEVICE_STATE State { get; internal set; }
		public float Volume { get; set; }
		public bool Muted { get; set; }
		public float Peak { get; set; }
		public WaveFormatExtensible MixFormat { get; set; }
		public SessionVolume Session { get; private set; }

		/// <summary>Queues one captured packet (whole frames of MixFormat).</summary>
		public void Capture(byte[] packet)
		{
			Packets.Enqueue(packet);
		}

		public int Activate(Guid interfaceId, uint classContext, IntPtr activationParams, out object instancePtr)
		{
			// Only these four interfaces activate. Others that a real endpoint offers, such as
			// IAudioSessionManager2 or IDeviceTopology, give E_NOINTERFACE here.
			if (interfaceId == typeof(IAudioClient).GUID)
				instancePtr = new AudioClient(this);
			else if (interfaceId == typeof(IAudioEndpointVolume).GUID || interfaceId == typeof(IAudioMeterInformation).GUID
				|| interfaceId == typeof(IAudioSessionManager).GUID)
				instancePtr = this;
			else
				instancePtr = null;
			return instancePtr == null ? AudioSystem.E_NOINTERFACE : AudioSystem.S_OK;
		}

		public int OpenPropertyStore(uint accessMode, out IPropertyStore properties)
		{
			properties = this;
			return AudioSystem.S_OK;
		}

		public int GetId(out string strId)
		{
			strId = Id;
			return AudioSystem.S_OK;
		}

		public int GetState(out uint deviceState)
		{
			deviceState = (uint) State;
			return AudioSystem.S_OK;
		}

		public int GetDataFlow(out EDataFlow dataFlow)
		{
			dataFlow = Flow;
			return AudioSystem.S_OK;
		}

		#region IPropertyStore: friendly names, endpoint GUID (the id's trailing GUID) and instance id

		private static readonly PROPERTYKEY[] Keys =
		{
			CorePropertyStore.PKEY_Device_FriendlyName, CorePropertyStore.PKEY_DeviceInterface_FriendlyName,
			CorePropertyStore.PKEY_AudioEndpoint_GUID, CorePropertyStore.PKEY_Device_InstanceId
		};

		public int GetCount(out uint count)
		{
			count = (uint) Keys.Length;
			return AudioSystem.S_OK;
		}

		public int GetAt(uint index, out PROPERTYKEY key)
		{
			key = index < Keys.Length ? Keys[index] : default(PROPERTYKEY);
			return index < Keys.Length ? AudioSystem.S_OK : AudioSystem.E_NOTFOUND;
		}

		public int GetValue(ref PROPERTYKEY key, out PROPVARIANT value)
		{
			var wanted = key;
			int index = Array.FindIndex(Keys, k => k.fmtid == wanted.fmtid && k.pid == wanted.pid);
			Guid guid;
			// The interface friendly name is a fixed text here, where the real store gives the
			// adapter's name.
			string text = index == 0 ? Name
				: index == 1 ? "Stand-in Audio Device"
				: index == 2 && Id.Length >= 38 && Guid.TryParse(Id.Substring(Id.Length - 38), out guid) ? guid.ToString("B")
				: index == 3 ? @"SWD\MMDEVAPI\" + Id
				: null;
			value = text == null ? default(PROPVARIANT) : Text(text);
			return AudioSystem.S_OK;
		}

		/// <summary>A VT_LPWSTR value; its string is the caller's to free, as with the real store.</summary>
		private static unsafe PROPVARIANT Text(string text)
		{
			var value = default(PROPVARIANT);
			byte* p = (byte*) &value;
			*(short*) p = (short) VarEnum.VT_LPWSTR;
			*(IntPtr*) (p + 8) = Marshal.StringToCoTaskMemUni(text);
			return value;
		}

		#endregion

		#region IAudioEndpointVolume (master level and mute), IAudioMeterInformation, IAudioSessionManager

		/// <summary>
		/// Change notifications and the decibel level calls below are not implemented, unlike the
		/// real endpoint volume.
		/// </summary>
		public int RegisterControlChangeNotify(IntPtr notify) { return AudioSystem.E_NOTIMPL; }
		public int UnregisterControlChangeNotify(IntPtr notify) { return AudioSystem.E_NOTIMPL; }
		public int GetChannelCount(out uint channelCount) { channelCount = (uint) MixFormat.Channels; return AudioSystem.S_OK; }
		public int SetMasterVolumeLevel(float levelDB, Guid eventContext) { return AudioSystem.E_NOTIMPL; }
		public int GetMasterVolumeLevel(out float levelDB) { levelDB = 0; return AudioSystem.E_NOTIMPL; }
		public int SetChannelVolumeLevel(uint channel, float levelDB, Guid eventContext) { return AudioSystem.E_NOTIMPL; }
		public int SetChannelVolumeLevelScalar(uint channel, float level, Guid eventContext) { return AudioSystem.E_NOTIMPL; }
		public int GetChannelVolumeLevel(uint channel, out float levelDB) { levelDB = 0; return AudioSystem.E_NOTIMPL; }
		/// <summary>
		/// The channel is ignored and the master scalar returned, where the real call gives that
		/// channel's own level.
		/// </summary>
		public int GetChannelVolumeLevelScalar(uint channel, out float level) { level = Volume; return AudioSystem.S_OK; }

		public int SetMasterVolumeLevelScalar(float level, Guid eventContext)
		{
			if (level < 0f || level > 1f)
				return unchecked((int) 0x80070057); // E_INVALIDARG
			Volume = level;
			return AudioSystem.S_OK;
		}

		public int GetMasterVolumeLevelScalar(out float level)
		{
			level = Volume;
			return AudioSystem.S_OK;
		}

		public int SetMute(bool isMuted, Guid eventContext)
		{
			Muted = isMuted;
			return AudioSystem.S_OK;
		}

		public int GetMute(out bool isMuted)
		{
			isMuted = Muted;
			return AudioSystem.S_OK;
		}

		public int GetPeakValue(out float peak)
		{
			peak = Peak;
			return AudioSystem.S_OK;
		}

		public int GetAudioSessionControl(Guid sessionId, uint streamFlags, out IAudioSessionControl sessionControl)
		{
			sessionControl = null;
			return AudioSystem.E_NOTIMPL;
		}

		/// <summary>
		/// Every session id and flag yields the same SessionVolume, where the real manager keeps a
		/// volume per session.
		/// </summary>
		public int GetSimpleAudioVolume(Guid sessionId, uint streamFlags, out ISimpleAudioVolume audioVolume)
		{
			audioVolume = Session;
			return AudioSystem.S_OK;
		}

		#endregion
	}

	/// <summary>The endpoint's default audio session volume.</summary>
	public sealed class SessionVolume : ISimpleAudioVolume
	{
		public float Volume { get; set; } = 1f;
		public bool Muted { get; set; }

		public int SetMasterVolume(float levelNorm, Guid eventContext)
		{
			// The level is not range-checked here, while the real ISimpleAudioVolume rejects
			// levels outside 0 to 1 with E_INVALIDARG.
			Volume = levelNorm;
			return AudioSystem.S_OK;
		}

		public int GetMasterVolume(out float levelNorm)
		{
			levelNorm = Volume;
			return AudioSystem.S_OK;
		}

		public int SetMute(bool isMuted, Guid eventContext)
		{
			Muted = isMuted;
			return AudioSystem.S_OK;
		}

		public int GetMute(out bool isMuted)
		{
			isMuted = Muted;
			return AudioSystem.S_OK;
		}
	}
}

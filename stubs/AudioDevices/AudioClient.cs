/*
 * Stand-in WASAPI audio client of one endpoint, shared mode only: accepts the endpoint's mix
 * format, sizes its buffer from the requested duration, and while started hands out the
 * endpoint's queued capture packets through IAudioCaptureClient (whose packet size query fails
 * with AUDCLNT_E_DEVICE_INVALIDATED once the endpoint is no longer active).
 */
using System;
using System.Runtime.InteropServices;
using EvtaZa.CoreAudio;
using EvtaZa.CoreAudio.Interfaces;
using NAudio.Wave;

namespace AudioDevices
{
	/// <summary>
	/// Hands out capture packets from its endpoint's queue. GetBuffer copies the head packet into
	/// unmanaged memory, and ReleaseBuffer frees that copy and dequeues the packet, so each
	/// GetBuffer needs a ReleaseBuffer after it.
	/// </summary>
	internal sealed class AudioClient : IAudioClient, IAudioCaptureClient
	{
		private const int AUDCLNT_E_NOT_INITIALIZED = unchecked((int) 0x88890001);
		private const int AUDCLNT_E_UNSUPPORTED_FORMAT = unchecked((int) 0x88890008);
		private const int AUDCLNT_E_DEVICE_INVALIDATED = unchecked((int) 0x88890004);
		private const int AUDCLNT_S_BUFFER_EMPTY = 0x08890001;

		private readonly Endpoint _endpoint;
		private ulong _bufferDuration;
		private volatile bool _started;
		private IntPtr _packet;

		public AudioClient(Endpoint endpoint)
		{
			_endpoint = endpoint;
		}

		private int BlockAlign
		{
			get { return _endpoint.MixFormat.BlockAlign; }
		}

		public int Initialize(AUDCLNT_SHAREMODE shareMode, uint streamFlags, ulong bufferDuration, ulong devicePeriod,
			WaveFormat format, Guid audioSessionId)
		{
			if (shareMode != AUDCLNT_SHAREMODE.SHARED || !_endpoint.MixFormat.Equals(format))
				return AUDCLNT_E_UNSUPPORTED_FORMAT;
			_bufferDuration = bufferDuration;
			return AudioSystem.S_OK;
		}

		public int GetBufferSize(out uint size)
		{
			size = (uint) (_bufferDuration * (ulong) _endpoint.MixFormat.SampleRate / 10000000UL);
			return _bufferDuration == 0 ? AUDCLNT_E_NOT_INITIALIZED : AudioSystem.S_OK;
		}

		public int GetStreamLatency(out ulong latency)
		{
			latency = _bufferDuration;
			return _bufferDuration == 0 ? AUDCLNT_E_NOT_INITIALIZED : AudioSystem.S_OK;
		}

		public int GetCurrentPadding(out uint frameCount)
		{
			uint next;
			GetNextPacketSize(out next);
			frameCount = next;
			return AudioSystem.S_OK;
		}

		public int IsFormatSupported(AUDCLNT_SHAREMODE shareMode, WaveFormat format, out WaveFormatExtensible closestMatchFormat)
		{
			bool supported = shareMode == AUDCLNT_SHAREMODE.SHARED && _endpoint.MixFormat.Equals(format);
			closestMatchFormat = supported ? null : _endpoint.MixFormat;
			return supported ? AudioSystem.S_OK : AudioSystem.S_FALSE;
		}

		public int GetMixFormat(out IntPtr format)
		{
			format = Marshal.AllocCoTaskMem(Marshal.SizeOf(_endpoint.MixFormat));
			Marshal.StructureToPtr(_endpoint.MixFormat, format, false);
			return AudioSystem.S_OK;
		}

		public int GetDevicePeriod(out ulong processInterval, out ulong minimumInterval)
		{
			processInterval = 100000;
			minimumInterval = 30000;
			return AudioSystem.S_OK;
		}

		public int Start()
		{
			_started = true;
			return AudioSystem.S_OK;
		}

		public int Stop()
		{
			_started = false;
			return AudioSystem.S_OK;
		}

		public int Reset()
		{
			byte[] packet;
			while (!_started && _endpoint.Packets.TryDequeue(out packet))
			{
			}
			return AudioSystem.S_OK;
		}

		public int SetEventHandle(IntPtr handle)
		{
			// Always fails here, unlike WASAPI, which takes an event handle for streams
			// initialized with the event callback flag.
			return AudioSystem.E_NOTIMPL;
		}

		public int GetService(Guid interfaceId, out object instancePtr)
		{
			instancePtr = interfaceId == typeof(IAudioCaptureClient).GUID && _endpoint.Flow == EDataFlow.eCapture ? this : null;
			return instancePtr == null ? AudioSystem.E_NOINTERFACE : AudioSystem.S_OK;
		}

		public int GetNextPacketSize(out uint frameCount)
		{
			byte[] packet;
			frameCount = _started && _endpoint.Packets.TryPeek(out packet) ? (uint) (packet.Length / BlockAlign) : 0;
			return _endpoint.State == DEVICE_STATE.ACTIVE ? AudioSystem.S_OK : AUDCLNT_E_DEVICE_INVALIDATED;
		}

		public int GetBuffer(out IntPtr dataPointer, out uint frameCount, out AUDCLNT_BUFFERFLAGS bufferStatus,
			out ulong devicePosition, out ulong counterPosition)
		{
			byte[] packet;
			devicePosition = counterPosition = 0;
			bufferStatus = AUDCLNT_BUFFERFLAGS.NONE;
			dataPointer = IntPtr.Zero;
			frameCount = 0;
			if (!_started || !_endpoint.Packets.TryPeek(out packet))
				return AUDCLNT_S_BUFFER_EMPTY;
			_packet = dataPointer = Marshal.AllocHGlobal(packet.Length);
			Marshal.Copy(packet, 0, dataPointer, packet.Length);
			frameCount = (uint) (packet.Length / BlockAlign);
			return AudioSystem.S_OK;
		}

		public int ReleaseBuffer(uint frameCount)
		{
			byte[] packet;
			// Unlike WASAPI, frameCount is ignored and the whole packet is dequeued.
			if (_packet != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(_packet);
				_packet = IntPtr.Zero;
				_endpoint.Packets.TryDequeue(out packet);
			}
			return AudioSystem.S_OK;
		}
	}
}

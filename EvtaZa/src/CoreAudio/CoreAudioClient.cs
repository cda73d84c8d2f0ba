/*
 * Wraps a WASAPI IAudioClient COM interface and implements the same interface by forwarding every
 * call. Each operation comes in two forms: one returns the raw HRESULT int, and an "Ex" or
 * value-returning form throws on a failing HRESULT, rewrapping COMException as HResultException.
 * Render and capture service wrappers come from GetService, and the two properties can cache them.
 * The wrapped interface is released once, by Dispose or by the finalizer, and any forwarding call
 * after that dereferences null.
 */
using System;
using System.Runtime.InteropServices;
using EvtaZa.Common;
using EvtaZa.Common.Structures;
using EvtaZa.CoreAudio.Capture;
using EvtaZa.CoreAudio.Interfaces;
using EvtaZa.CoreAudio.Render;

namespace EvtaZa.CoreAudio
{
	public class CoreAudioClient : IDisposable, IAudioClient
	{
		/// <summary>
		/// Set to null on disposal. Forwarding methods never check it, so any call after Dispose
		/// throws NullReferenceException.
		/// </summary>
		private IAudioClient _audioClient;

		private CoreRenderClient _renderClient;
		/// <summary>
		/// Created on the first read and reused afterwards, whereas GetRenderClient builds a new
		/// wrapper on every call.
		/// </summary>
		public CoreRenderClient AudioRenderClient => _renderClient ?? (_renderClient = GetRenderClient());

		private CoreCaptureClient _captureClient;
		public CoreCaptureClient AudioCaptureClient => _captureClient ?? (_captureClient = GetCaptureClient());

		public CoreAudioClient(IAudioClient audioClient)
		{
			_audioClient = audioClient;
		}

		public CoreRenderClient GetRenderClient()
		{
			object instancePtr;
			try
			{
				// ThrowExceptionForHR throws only for failing HRESULTs, and only COMException is
				// rewrapped. Codes it maps to other exception types, such as out-of-memory,
				// propagate unchanged.
				Marshal.ThrowExceptionForHR(_audioClient.GetService(typeof(IAudioRenderClient).GUID, out instancePtr));
			}
			catch (COMException e)
			{
				throw new HResultException(e);
			}

			return new CoreRenderClient((IAudioRenderClient) instancePtr);
		}

		public CoreCaptureClient GetCaptureClient()
		{
			object instancePtr;
			try
			{
				Marshal.ThrowExceptionForHR(_audioClient.GetService(typeof(IAudioCaptureClient).GUID, out instancePtr));
			}
			catch (COMException e)
			{
				throw new HResultException(e);
			}

			return new CoreCaptureClient((IAudioCaptureClient) instancePtr);
		}

		/// <summary>
		/// Buffer size, latency, padding, services, Start and event-handle calls need a successful
		/// Initialize first, because WASAPI reports a not-initialized error before it.
		/// </summary>
		public int Initialize(AUDCLNT_SHAREMODE shareMode, uint streamFlags, ulong bufferDuration, ulong devicePeriod,
		                      WaveFormat format, Guid audioSessionId = new Guid())
		{
			return _audioClient.Initialize(shareMode, streamFlags, bufferDuration, devicePeriod, format, audioSessionId);
		}

		/// <summary>
		/// The size is counted in audio frames, not bytes.
		/// </summary>
		public uint GetBufferSizeEx()
		{
			uint size;
			try
			{
				Marshal.ThrowExceptionForHR(GetBufferSize(out size));
			}
			catch (COMException e)
			{
				throw new HResultException(e);
			}

			return size;
		}

		public int GetBufferSize(out uint size)
		{
			return _audioClient.GetBufferSize(out size);
		}

		public ulong GetStreamLatencyEx()
		{
			ulong latency;
			try
			{
				Marshal.ThrowExceptionForHR(GetStreamLatency(out latency));
			}
			catch (COMException e)
			{
				throw new HResultException(e);
			}

			return latency;
		}

		public int GetStreamLatency(out ulong latency)
		{
			return _audioClient.GetStreamLatency(out latency);
		}

		public uint GetCurrentPaddingEx()
		{
			uint paddingFrameCount;
			try
			{
				Marshal.ThrowExceptionForHR(GetCurrentPadding(out paddingFrameCount));
			}
			catch (COMException e)
			{
				throw new HResultException(e);
			}

			return paddingFrameCount;
		}

		/// <summary>
		/// In shared-mode rendering, writable space is buffer size minus padding: with a 480-frame
		/// buffer and 160 frames queued, 320 frames can be written.
		/// </summary>
		public int GetCurrentPadding(out uint frameCount)
		{
			return _audioClient.GetCurrentPadding(out frameCount);
		}

		public bool IsFormatSupported(WaveFormat format)
		{
			WaveFormatExtensible closestMatch;
			return IsFormatSupported(format, out closestMatch);
		}

		/// <summary>
		/// This overload always queries shared mode. 0 means supported; 1 means not exactly
		/// supported, with closestMatch filled in. A failing code throws, and any other
		/// non-negative code falls through to false.
		/// </summary>
		public bool IsFormatSupported(WaveFormat format, out WaveFormatExtensible closestMatch)
		{
			var result = _audioClient.IsFormatSupported(AUDCLNT_SHAREMODE.SHARED, format, out closestMatch);

			if (result == 0)
				return true;
			if (result == 1)
				return false;

			Marshal.ThrowExceptionForHR(result);
			return false;
		}

		public int IsFormatSupported(AUDCLNT_SHAREMODE shareMode, WaveFormat format, out WaveFormatExtensible closestMatch)
		{
			return _audioClient.IsFormatSupported(shareMode, format, out closestMatch);
		}

		public WaveFormatExtensible GetMixFormatEx()
		{
			IntPtr pointer;
			try
			{
				Marshal.ThrowExceptionForHR(GetMixFormat(out pointer));
			}
			catch (COMException e)
			{
				throw new HResultException(e);
			}

			// The mix format block is allocated by COM with CoTaskMemAlloc and freed right after
			// parsing, so the pointer must not be used afterwards.
			var format = WaveFormat.MarshalFromPtr(pointer);
			Marshal.FreeCoTaskMem(pointer);
			// Yields null when the parsed format is not a WaveFormatExtensible.
			return format as WaveFormatExtensible;
		}

		public WaveFormat GetMixFormat()
		{
			IntPtr pointer;
			try
			{
				Marshal.ThrowExceptionForHR(GetMixFormat(out pointer));
			}
			catch (COMException e)
			{
				throw new HResultException(e);
			}

			var format = WaveFormat.MarshalFromPtr(pointer);
			Marshal.FreeCoTaskMem(pointer);
			return format;
		}

		public int GetMixFormat(out IntPtr format)
		{
			return _audioClient.GetMixFormat(out format);
		}

		/// <summary>
		/// Periods are REFERENCE_TIME values in 100-nanosecond units, so 100000 means 10 ms. The
		/// period not asked for is fetched and discarded.
		/// </summary>
		public int GetDefaultPeriod(out ulong defaultPeriod)
		{
			ulong minimumPeriod;
			return GetDevicePeriod(out defaultPeriod, out minimumPeriod);
		}

		public ulong GetDefaultPeriodEx()
		{
			ulong defaultPeriod, minimumPeriod;
			// Unlike the other Ex methods, a COMException here propagates without HResultException
			// wrapping.
			Marshal.ThrowExceptionForHR(GetDevicePeriod(out defaultPeriod, out minimumPeriod));
			return defaultPeriod;
		}

		public int GetMinimumPeriod(out ulong minimumPeriod)
		{
			ulong defaultPeriod;
			return GetDevicePeriod(out defaultPeriod, out minimumPeriod);
		}

		public ulong GetMinimumPeriodEx()
		{
			ulong defaultPeriod, minimumPeriod;
			Marshal.ThrowExceptionForHR(GetDevicePeriod(out defaultPeriod, out minimumPeriod));
			return minimumPeriod;
		}

		public int GetDevicePeriod([Optional] out ulong processInterval, [Optional] out ulong minimumInterval)
		{
			return _audioClient.GetDevicePeriod(out processInterval, out minimumInterval);
		}

		public void StartEx()
		{
			try
			{
				Marshal.ThrowExceptionForHR(Start());
			}
			catch (COMException e)
			{
				throw new HResultException(e);
			}
		}

		public int Start()
		{
			return _audioClient.Start();
		}

		public void StopEx()
		{
			try
			{
				Marshal.ThrowExceptionForHR(Stop());
			}
			catch (COMException e)
			{
				throw new HResultException(e);
			}
		}

		public int Stop()
		{
			return _audioClient.Stop();
		}

		public void ResetEx()
		{
			try
			{
				Marshal.ThrowExceptionForHR(Reset());
			}
			catch (COMException e)
			{
				throw new HResultException(e);
			}
		}

		public int Reset()
		{
			return _audioClient.Reset();
		}

		public void SetEventHandleEx(IntPtr handle)
		{
			try
			{
				Marshal.ThrowExceptionForHR(SetEventHandle(handle));
			}
			catch (COMException e)
			{
				throw new HResultException(e);
			}
		}

		public int SetEventHandle(IntPtr handle)
		{
			return _audioClient.SetEventHandle(handle);
		}

		public object GetService(Guid interfaceId)
		{
			object instancePtr;
			try
			{
				Marshal.ThrowExceptionForHR(GetService(interfaceId, out instancePtr));
			}
			catch (COMException e)
			{
				throw new HResultException(e);
			}

			return instancePtr;
		}

		public int GetService(Guid interfaceId, out object instancePtr)
		{
			return _audioClient.GetService(interfaceId, out instancePtr);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Both the Dispose path and the finalizer path release the COM object. Nulling the field
		/// makes any repeated Dispose call a no-op.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (_audioClient != null)
			{
				ComObject.Release(_audioClient);
				_audioClient = null;
			}
		}

		~CoreAudioClient()
		{
			Dispose(false);
		}
	}
}

/*
 * Declares the COM audio-client interface so managed code can drive a native audio stream. A
 * caller initializes a stream with a share mode, flags, durations and format. It then queries
 * buffer size, padding, latency, device period and mix format, starts, stops or resets the stream,
 * and fetches further services such as a render client. PreserveSig makes every method return the
 * native HRESULT as an int, so callers must check it rather than catch exceptions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using EvtaZa.Common.Structures;

namespace EvtaZa.CoreAudio.Interfaces
{
	/// <summary>
	/// InterfaceIsIUnknown maps members to vtable slots in declaration order after the IUnknown
	/// methods, so reordering, adding or removing members calls the wrong native function.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("1CB9AD4C-DBFA-4c32-B178-C2F568A703B2")]
	public interface IAudioClient
	{
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int Initialize(
			[In, MarshalAs(UnmanagedType.I4)] AUDCLNT_SHAREMODE shareMode,
			[In, MarshalAs(UnmanagedType.U4)] uint streamFlags,
			[In, MarshalAs(UnmanagedType.U8)] ulong bufferDuration,
			[In, MarshalAs(UnmanagedType.U8)] ulong devicePeriod,
			[In] WaveFormat format,
			[In, Optional, MarshalAs(UnmanagedType.LPStruct)] Guid audioSessionId
		);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetBufferSize(
			[MarshalAs(UnmanagedType.U4)] out uint size
		);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetStreamLatency(
			[MarshalAs(UnmanagedType.U8)] out ulong latency
		);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetCurrentPadding(
			[MarshalAs(UnmanagedType.U4)] out uint frameCount
		);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int IsFormatSupported(
			[In, MarshalAs(UnmanagedType.I4)] AUDCLNT_SHAREMODE shareMode,
			[In] WaveFormat format,
			[MarshalAs(UnmanagedType.LPStruct)] out WaveFormatExtensible closestMatchFormat
		);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetMixFormat(
			[MarshalAs(UnmanagedType.SysInt)] out IntPtr format
		);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetDevicePeriod(
			[Optional, MarshalAs(UnmanagedType.U8)] out ulong processInterval,
			[Optional, MarshalAs(UnmanagedType.U8)] out ulong minimumInterval
		);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int Start();

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int Stop();

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int Reset();

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetEventHandle(
			[In, MarshalAs(UnmanagedType.SysInt)] IntPtr handle
		);

		/// <summary>
		/// The returned object is a runtime-callable wrapper that the caller casts to the interface
		/// named by interfaceId.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetService(
			[In, MarshalAs(UnmanagedType.LPStruct)] Guid interfaceId,
			[MarshalAs(UnmanagedType.IUnknown)] out Object instancePtr
		);
	}
}

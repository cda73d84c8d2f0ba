/*
 * Declares a COM callback interface that a managed class implements to learn of session changes:
 * display name, icon path, volume and mute, per-channel volumes, grouping, state and
 * disconnection. Because of PreserveSig, each handler's int result goes straight back to the
 * native caller as its HRESULT. Declaration order fixes the vtable slots, so members must not be
 * reordered.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace EvtaZa.CoreAudio.Interfaces
{
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("24918ACC-64B3-37C1-8CA9-74A66E9957A8")]
	public interface IAudioSessionEvents
	{
		[MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 OnDisplayNameChanged(
			[In, MarshalAs(UnmanagedType.LPWStr)] String displayName,
			[In] ref Guid eventContext
		);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 OnIconPathChanged(
			[In, MarshalAs(UnmanagedType.LPWStr)] String iconPath,
			[In] ref Guid eventContext
		);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 OnSimpleVolumeChanged(
			[In, MarshalAs(UnmanagedType.R4)] Single volume,
			[In, MarshalAs(UnmanagedType.Bool)] Boolean isMuted,
			[In] ref Guid eventContext
		);

		/// <summary>
		/// newVolumes is an unmanaged pointer from which the handler reads channelCount values.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 OnChannelVolumeChanged(
			[In, MarshalAs(UnmanagedType.U4)] UInt32 channelCount,
			[In, MarshalAs(UnmanagedType.SysInt)] IntPtr newVolumes,
			[In, MarshalAs(UnmanagedType.U4)] UInt32 channelIndex,
			[In] ref Guid eventContext
		);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 OnGroupingParamChanged(
			[In] ref Guid groupingId,
			[In] ref Guid eventContext
		);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 OnStateChanged(
			[In] AudioSessionState state
		);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 OnSessionDisconnected(
			[In] AudioSessionDisconnectReason disconnectReason
		);
	}
}

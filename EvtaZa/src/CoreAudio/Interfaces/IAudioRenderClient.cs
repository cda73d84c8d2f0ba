/*
 * Declares the COM render-client interface: GetBuffer yields a pointer to space for frameCount
 * frames, then ReleaseBuffer hands back the frames written along with a flag. Both return raw
 * HRESULTs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace EvtaZa.CoreAudio.Interfaces
{
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("F294ACFC-3146-4483-A7BF-ADDCA7C260E2")]
	public interface IAudioRenderClient
	{
		[MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 GetBuffer(
			[In, MarshalAs(UnmanagedType.U4)] UInt32 frameCount,
			[MarshalAs(UnmanagedType.SysInt)] out IntPtr dataPointer
		);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 ReleaseBuffer(
			[In, MarshalAs(UnmanagedType.U4)] UInt32 frameCount,
			[In, MarshalAs(UnmanagedType.U4)] UInt32 bufferFlag
		);
	}
}

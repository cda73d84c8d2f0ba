/*
 * Declares the COM per-channel stream volume interface: read the channel count, then get or set
 * one level by index, or all levels as a float array.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace EvtaZa.CoreAudio.Interfaces
{
	[Guid("93014887-242D-4068-8A15-CF5E93B90FE3")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IAudioStreamVolume
	{
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetChannelCount([MarshalAs(UnmanagedType.U4)] out uint count);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetChannelVolume([In, MarshalAs(UnmanagedType.U4)] uint index, [In, MarshalAs(UnmanagedType.R4)] float level);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetChannelVolume([In, MarshalAs(UnmanagedType.U4)] uint index, [MarshalAs(UnmanagedType.R4)] out float level);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetAllVolumes(
			[In, MarshalAs(UnmanagedType.U4)] uint count,
			[In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] levels
		);

		/// <summary>
		/// The caller must allocate volumes with at least length entries. In, Out marshaling copies
		/// the values the native side writes back into that same array.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetAllVolumes(
			[In, MarshalAs(UnmanagedType.U4)] uint length,
			[In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4)] float[] volumes
		);
	}
}

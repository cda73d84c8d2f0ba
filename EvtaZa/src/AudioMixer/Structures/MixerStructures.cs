/*
 * The winmm mixer structures (ANSI layout of mmsystem.h).
 */
using System;
using System.Runtime.InteropServices;

namespace EvtaZa.AudioMixer.Structures
{
    /// <summary>
    /// Describes a mixer device's capabilities; CharSet.Ansi makes szPname a fixed 32-byte ANSI
    /// buffer, so the managed layout matches the ANSI header struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct MIXERCAPS
    {
        public ushort wMid;
        public ushort wPid;
        public uint vDriverVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szPname;
        public uint fdwSupport;
        public uint cDestinations;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct MIXERLINE
    {
        /// <summary>
        /// The caller must set cbStruct to the marshalled size of this struct before passing it to
        /// the mixer API.
        /// </summary>
        public int cbStruct;
        public int dwDestination;
        public int dwSource;
        public int dwLineID;
        public int fdwLine;
        public IntPtr dwUser;
        /// <summary>
        /// An enum with a uint base, so it keeps the four-byte DWORD slot.
        /// </summary>
        public AudioMixerLineComponentType dwComponentType;
        public int cChannels;
        public int cConnections;
        public int cControls;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string szShortName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szName;
        public int dwType;
        public int dwDeviceID;
        public ushort wMid;
        public ushort wPid;
        public uint vDriverVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szPname;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MIXERCONTROLDETAILS
    {
        public int cbStruct;
        public int dwControlID;
        public int cChannels;
        /// <summary>
        /// Pointer-sized, covering the header's union of a window handle and an item count.
        /// </summary>
        public IntPtr hwndOwner;
        public int cbDetails;
        public IntPtr paDetails;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MIXERLINECONTROLS
    {
        public int cbStruct;
        public int dwLineID;
        /// <summary>
        /// One int for the header's union of a control ID and a control type.
        /// </summary>
        public int dwControl;
        public int cControls;
        public int cbmxctrl;
        /// <summary>
        /// Points to unmanaged memory holding cControls structures of cbmxctrl bytes each.
        /// </summary>
        public IntPtr pamxctrl;
    }
}

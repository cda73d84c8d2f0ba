using System;
using System.Runtime.InteropServices;
using System.Security;

namespace EvtaZa.AudioMixer
{
    /// <summary>
    /// Class that contains all the DLL Imports for WinMM.dll
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    static class NativeMethods
    {
        /// <summary>
        /// Gets the number of mixer devices available in the system.
        /// </summary>
        /// <returns>The number of mixer devices.</returns>
        [DllImport("winmm.dll", EntryPoint = "mixerGetNumDevs", CharSet = CharSet.Ansi)]
        internal static extern int GetNumDevs();

        /// <summary>
        /// Retrieves Mixer handle to opened Mixer Device.
        /// </summary>
        /// <param name="HMIXEROUT">A handle to the opened mixer.</param>
        /// <param name="Device">Identifier of the mixer device to open.</param>
        /// <param name="Callback">Callback function.</param>
        /// <param name="Instance">Callback instance data.</param>
        /// <param name="Flag">Flags for opening the device.</param>
        [DllImport("winmm.dll", EntryPoint = "mixerOpen", CharSet = CharSet.Ansi)]
        internal static extern MMResult MixerOpen(out IntPtr HMIXEROUT, int Device, IntPtr Callback, IntPtr Instance, AudioMixerFlags Flag);

        /// <summary>
        /// Close the Mixer Device with the specified Handle
        /// </summary>
        /// <param name="HMIXER">Mixer device handle.</param>
        [DllImport("winmm.dll", EntryPoint = "mixerClose", CharSet = CharSet.Ansi)]
        internal static extern MMResult MixerClose(IntPtr HMIXER);

        /// <summary>
        /// Gets the details from a mixer control.
        /// </summary>
        /// <param name="HMIXEROBJ">Handle to the mixer device object</param>
        /// <param name="Message">MIXERCONTROLDETAILS structure used to 
        /// retrieve Control Details.</param>
        /// <param name="Flag">Flags for retrieving details.</param>
        [DllImport("winmm.dll", EntryPoint = "mixerGetControlDetails", CharSet = CharSet.Ansi)]
        internal static extern MMResult MixerGetControlDetails(IntPtr HMIXEROBJ, ref Structures.MIXERCONTROLDETAILS Message, AudioMixerFlags Flag);

        /// <summary>
        /// Gets the capabilities of the specified mixer device.
        /// </summary>
        /// <param name="HMIXEROBJ">Handle to the mixer device object</param>
        /// <param name="Message">Pointer to a MIXERCAPS structure.</param>
        /// <param name="Size">Size, in bytes, of the MIXERCAPS structure.</param>
        [DllImport("winmm.dll", EntryPoint = "mixerGetDevCaps", CharSet = CharSet.Ansi)]
        internal static extern MMResult GetDevCaps(IntPtr HMIXEROBJ, ref Structures.MIXERCAPS Message, int Size);

        /// <summary>
        /// Returns the mixer device identifier for the given mixer handle.
        /// </summary>
        /// <param name="HMIXEROBJ">Handle to the mixer device object</param>
        /// <param name="MixerID">given mixer handles's id</param>
        /// <param name="Flag">Flags for retrieving ID.</param>
        [DllImport("winmm.dll", EntryPoint = "mixerGetID", CharSet = CharSet.Ansi)]
        internal static extern MMResult GetID(IntPtr HMIXEROBJ, out int MixerID, AudioMixerFlags Flag);

        /// <summary>
        /// Obtains information about controls on a mixer line.
        /// </summary>
        /// <param name="HMIXEROBJ">Handle to the mixer device object</param>
        /// <param name="Message">MIXERLINECONTROLS structure used to 
        /// retrieve Line Control Details</param>
        /// <param name="Flag">Flags for retrieving control details.</param>
        [DllImport("winmm.dll", EntryPoint = "mixerGetLineControls", CharSet = CharSet.Ansi)]
        internal static extern MMResult MixerGetLineControls(IntPtr HMIXEROBJ, ref Structures.MIXERLINECONTROLS Message, AudioMixerFlags Flag);

        /// <summary>
        /// Gets the details for a mixer line.
        /// </summary>
        /// <param name="HMIXEROBJ">Handle to the mixer device object</param>
        /// <param name="Message">MIXERLINE structure used to retrieve Line Details</param>
        /// <param name="Flag">Flags for retrieving line information.</param>
        [DllImport("winmm.dll", EntryPoint = "mixerGetLineInfo", CharSet = CharSet.Ansi)]
        internal static extern MMResult GetLineInfo(IntPtr HMIXEROBJ, ref Structures.MIXERLINE Message, AudioMixerFlags Flag);

        /// <summary>
        /// Sends custom messages to drivers.
        /// </summary>
        /// <param name="HMIXEROBJ">Handle to the mixer device object</param>
        /// <param name="Message">Custom message that is sent to the driver.</param>
        /// <param name="Parameter1">Message Depended</param>
        /// <param name="Parameter2">Message Depended</param>
        [DllImport("winmm.dll", EntryPoint = "mixerMessage", CharSet = CharSet.Ansi)]
        internal static extern MMResult MixerMessage(IntPtr HMIXEROBJ, uint Message, IntPtr Parameter1, IntPtr Parameter2);

        /// <summary>
        /// Sets the details for a control.
        /// </summary>
        /// <param name="HMIXEROBJ">Handle to the mixer device object</param>
        /// <param name="Message">MIXERCONTROLDETAILS structure used to 
        /// set the Control Details.</param>
        /// <param name="Flag">Flags for setting details.</param>
        [DllImport("winmm.dll", EntryPoint = "mixerSetControlDetails", CharSet = CharSet.Ansi)]
        internal static extern MMResult MixerSetControlDetails(IntPtr HMIXEROBJ, ref Structures.MIXERCONTROLDETAILS Message, AudioMixerFlags Flag);
    }
}

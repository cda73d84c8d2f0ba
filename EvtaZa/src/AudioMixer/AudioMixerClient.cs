using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EvtaZa.AudioMixer.Structures;
using Dratavo.Logging;
using EvtaZa.Common;

namespace EvtaZa.AudioMixer
{
    public class AudioMixerClient : AudioDeviceClient<AudioMixerLine>
    {
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override void Initialize()
        {
        }

        /// <summary>
        /// Gets a collection of audio mixer devices, associated with each mixer device id.
        /// </summary>
        /// <returns>List of AudioMixerDevices comprised of all devices Id.</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public IEnumerable<AudioMixerDevice> GetAllDevices()
        {
            int numberOfDevices;

            return GetAllDevices(out numberOfDevices);
        }

        /// <summary>
        /// Gets a collection of <see cref="AudioMixerDevice"/> and the total number of devices.
        /// </summary>
        /// <param name="count">The number of devices found which are associated to this client instance.</param>
        /// <returns>List of AudioMixerDevices.</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public IEnumerable<AudioMixerDevice> GetAllDevices(out int count)
        {
            count = AudioMixerClient.GetDeviceCount();
            List<AudioMixerDevice> devices = new List<AudioMixerDevice>(count);
            for (int i = 0; i < count; ++i)
            {
                AudioMixerDevice mixerDevice = new AudioMixerDevice(DeviceFlow.All, i, count);
                devices.Add(mixerDevice);
            }

            return devices;
        }

        /// <summary>
        /// Gets the device count for the specified device.
        /// </summary>
        /// <returns>The number of audio mixer devices available in the system.</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static int GetDeviceCount()
        {
            return NativeMethods.GetNumDevs();
        }

        /// <summary>
        /// Throws the exception for the specified native call message result and native approximate device call name.
        /// </summary>
        /// <param name="mmResult">The MMResult which was returned from the native call result. (Examples: MixerOpen, CloseMixer, etc).</param>
        /// <param name="nativeCallName">The native call device name that was used (Example: WaveOutOpen).</param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void ThrowExceptionForMM(MMResult mmResult, String nativeCallName)
        {
            if (!mmResult.Equals(MMResult.NoError))
            {
                throw new AudioMixerException(mmResult, nativeCallName);
            }
        }
    }
}

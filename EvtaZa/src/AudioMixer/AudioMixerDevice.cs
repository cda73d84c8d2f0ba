using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using EvtaZa.AudioMixer.Structures;
using EvtaZa.Common;
using Dratavo.Logging;

namespace EvtaZa.AudioMixer
{
    /// <summary>
    /// Class which represents a device and it's associated capabilities which are exposed through the mixer API.
    /// </summary>
    public class AudioMixerDevice
    {
        private MIXERCAPS mAudioDeviceCapabilities;
        private IntPtr mAudioDeviceHandle;
        private int mAudioDeviceId;
        private DeviceFlow mAudioDeviceFlow;
        private AudioMixerLine mAudioDeviceLine;

        /// <summary>
        /// Gets the name of the specified audio device.
        /// </summary>
        /// <value>
        /// The name of the device.
        /// </value>
        public String DeviceName
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return mAudioDeviceCapabilities.szPname;
            }
        }

        /// <summary>
        /// Gets the device identifier.
        /// </summary>
        /// <value>The zero-based index which serves as the device identifier.</value>
        public int DeviceId
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return mAudioDeviceId;
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            private set
            {
                mAudioDeviceId = value;
            }
        }

        /// <summary>
        /// Gets the flow the device exists within.
        /// </summary>
        /// <value>
        /// The device flow.
        /// </value>
        public DeviceFlow Flow
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return mAudioDeviceFlow;
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            private set
            {
                mAudioDeviceFlow = value;
            }
        }

        /// <summary>
        /// Gets the line information.
        /// </summary>
        /// <value>
        /// The line information.
        /// </value>
        public AudioMixerLine LineInfo
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return mAudioDeviceLine;
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            private set
            {
                mAudioDeviceLine = value;
            }
        }

        /// <summary>
        /// Gets the product id of the device as assigned by the manufacturer.
        /// </summary>
        /// <value>
        /// The device product id.
        /// </value>
        public ushort DeviceProductId
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return mAudioDeviceCapabilities.wPid;
            }
        }
        /// <summary>
        /// Gets the device manufacturer id.
        /// </summary>
        /// <value>
        /// The device manufacturer id.
        /// </value>

        public ushort DeviceManufacturerId
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return mAudioDeviceCapabilities.wMid;
            }
        }

        /// <summary>
        /// Gets the destination count.
        /// </summary>
        /// <value>
        /// The destination count.
        /// </value>
        public int DestinationCount
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return (int)mAudioDeviceCapabilities.cDestinations;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AudioMixerDevice"/> class.
        /// </summary>
        /// <param name="deviceIndex">The device identifier on which to create the device. (Typically found to be in the range of 0 to mixerGetNumDevs -1).</param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AudioMixerDevice(int deviceIndex)
        {
            ValidateDeviceIndex(deviceIndex, AudioMixerClient.GetDeviceCount());

            AssignAudioDevice(DeviceFlow.All, deviceIndex);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AudioMixerDevice"/> class.
        /// </summary>
        /// <param name="flow">The flow direction of which the device supports.</param>
        /// <param name="deviceIndex">The device identifier to be associated.</param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AudioMixerDevice(DeviceFlow flow, int deviceIndex)
        {
            ValidateDeviceIndex(deviceIndex, AudioMixerClient.GetDeviceCount());
            AssignAudioDevice(flow, deviceIndex);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AudioMixerDevice"/> class.
        /// </summary>
        /// <param name="flow">The flow.</param>
        /// <param name="deviceIndex">Index of the device.</param>
        /// <param name="deviceCount">The device count.</param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AudioMixerDevice(DeviceFlow flow, int deviceIndex, int deviceCount)
        {
            ValidateDeviceIndex(deviceIndex, deviceCount);
            AssignAudioDevice(flow, deviceIndex);
        }

        /// <summary>
        /// Ensures that a specified device index is contained with in the range of 0 to the supplied number of devices.
        /// </summary>
        /// <param name="deviceIndex">Index of the device.</param>
        /// <param name="deviceCount">The device count.</param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void ValidateDeviceIndex(int deviceIndex, int deviceCount)
        {
            if (deviceIndex < 0 || deviceIndex >= deviceCount)
            {
                String nativeCall = "ValidateDeviceIndex(int,int)";
                throw new AudioMixerException(MMResult.BadDeviceId, nativeCall);
            }
        }

        /// <summary>
        /// Constructs this instance of <see cref="AudioMixerDevice"/> assigning to the fields capabilities of the associated device.
        /// </summary>
        /// <param name="flow">The flow.</param>
        /// <param name="deviceId">The device identifier.</param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void AssignAudioDevice(DeviceFlow flow, int deviceId)
        {
            mAudioDeviceCapabilities = new MIXERCAPS();

            String nativeAudioMixerCall = "mixerGetDevCaps(IntPtr,MIXERCAPS,Integer)";
            AudioMixerClient.ThrowExceptionForMM(NativeMethods.GetDevCaps((IntPtr)deviceId, ref mAudioDeviceCapabilities, Marshal.SizeOf(mAudioDeviceCapabilities)),
                nativeAudioMixerCall);
            mAudioDeviceHandle = (IntPtr)deviceId;

            int obtainedDeviceId;
            nativeAudioMixerCall = "mixerGetID(IntPtr,Integer,AudioMixerFlags)";
            AudioMixerClient.ThrowExceptionForMM(NativeMethods.GetID(mAudioDeviceHandle, out obtainedDeviceId, AudioMixerFlags.Mixer),
                nativeAudioMixerCall);
            DeviceId = obtainedDeviceId;
            LineInfo = new AudioMixerLine(mAudioDeviceHandle, 0, AudioMixerFlags.Mixer);
            Flow = flow;
        }

        /// <summary>
        /// Gets the mixer device identifier associated with the specified waveOutId.
        /// </summary>
        /// <param name="waveOut">The wave out id.</param>
        /// <returns>Mixer device identifier associated with the wave out id. Returns -1 if nothing is found for the device identifier supplied.</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static int GetWaveOutId(int waveOut)
        {
            int mixerDeviceId;

            if (NativeMethods.GetID((IntPtr)waveOut, out mixerDeviceId, AudioMixerFlags.WaveOut) == MMResult.NoError)
                return mixerDeviceId;

            return -1;

        }

        /// <summary>
        /// Gets the mixer device identifier associated with the specified waveIn.
        /// </summary>
        /// <param name="waveIn">The wave in id.</param>
        /// <returns>Mixer device identifier associated with the wave in id. Returns -1 if nothing is found for the device identifier supplied.</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static int GetWaveInId(int waveIn)
        {
            int mixerDeviceId;

            if (NativeMethods.GetID((IntPtr)waveIn, out mixerDeviceId, AudioMixerFlags.WaveIn) == MMResult.NoError)
                return mixerDeviceId;

            return -1;
        }
    }
}

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using EvtaZa.AudioMixer.Structures;

namespace EvtaZa.AudioMixer
{
    public class AudioMixerLine
    {
        private MIXERLINE mAudioMixerLine;
        private IntPtr mAudioDeviceHandle;
        private AudioMixerFlags mAudioDeviceHandleType;

        /// <summary>
        /// Gets the <see cref="MIXERLINE"/> structure associated with this AudioMixerLin
        /// </summary>
        /// <value>
        /// The mixer line.
        /// </value>
        public MIXERLINE MixerLine
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return mAudioMixerLine;
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            private set
            {
                mAudioMixerLine = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AudioMixerLine"/> class.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="destinationIndex">A zero-based destination index. This parameter is used when enumerating the line information for the lines that a device provides.</param>
        /// <param name="handleType">Type of the handle.</param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AudioMixerLine(IntPtr handle, int destinationIndex, AudioMixerFlags handleType)
        {
            mAudioDeviceHandle = handle;
            mAudioDeviceHandleType = handleType;
            MIXERLINE mixerLine = new MIXERLINE();
            mixerLine.cbStruct = Marshal.SizeOf(mixerLine);
            mixerLine.dwDestination = destinationIndex;
            String nativeAudioMixerCall = "mixerGetLineInfo(IntPtr,MIXERLINE,AudioMixerFlags)";
            
            AudioMixerClient.ThrowExceptionForMM(NativeMethods.GetLineInfo(
                handle, ref mixerLine, (handleType | AudioMixerFlags.Mixer)),nativeAudioMixerCall);
            MixerLine = mixerLine;
        }
    }
}

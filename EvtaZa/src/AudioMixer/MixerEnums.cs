/*
 * The winmm mixer API's result codes, object flags and line component types (mmsystem.h values).
 */
using System;

namespace EvtaZa.AudioMixer
{
    public enum MMResult
    {
        NoError = 0,
        Error = 1,
        BadDeviceId = 2,
        NotEnabled = 3,
        Allocated = 4,
        InvalidHandle = 5,
        NoDriver = 6,
        NoMem = 7,
        NotSupported = 8,
        InvalidFlag = 10,
        InvalidParameter = 11
    }

    [Flags]
    public enum AudioMixerFlags : uint
    {
        Mixer = 0,
        WaveOut = 0x10000000,
        WaveIn = 0x20000000
    }

    public enum AudioMixerLineComponentType : uint
    {
        DestinationUndefined = 0,
        DestinationSpeakers = 4,
        DestinationWaveIn = 7
    }
}

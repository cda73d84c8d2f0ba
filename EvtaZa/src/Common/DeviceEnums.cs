/*
 * The kinds, states, roles and flows of an audio device as AudioDeviceInfo carries them. State,
 * role and flow keep the values of the Windows enumerations they are cast from (DEVICE_STATE,
 * ERole, EDataFlow); Kind is parsed from the first word of a device's friendly name.
 */
namespace EvtaZa.Common
{
    public enum DeviceKind
    {
        Unknown = 0,
        Speakers = 1,
        Microphone = 2,
        Headphones,
        Headset,
        Line,
        Digital
    }

    public enum DeviceState
    {
        Unknown = 0,
        Active = 1,
        Disabled = 2,
        NotPresent = 4,
        Unplugged = 8
    }

    public enum DeviceRole
    {
        Console = 0,
        Multimedia = 1,
        Communications = 2,
        Unknown = 3
    }

    public enum DeviceFlow
    {
        Render = 0,
        Capture = 1,
        All = 2,
        Unknown = 3
    }

    public enum RecordingState
    {
        Stopped,
        Recording,
        Stopping
    }

    public enum HResults
    {
        S_OK = 0,
        S_FALSE = 1,
        E_NOTIMPL = unchecked((int)0x80004001),
        E_FAIL = unchecked((int)0x80004005),
        E_INVALIDARG = unchecked((int)0x80070057),
        E_NOTFOUND = unchecked((int)0x80070490),
        AUDCLNT_E_NOT_INITIALIZED = unchecked((int)0x88890001),
        AUDCLNT_E_DEVICE_INVALIDATED = unchecked((int)0x88890004),
        AUDCLNT_E_UNSUPPORTED_FORMAT = unchecked((int)0x88890008)
    }
}

/*
 * The Windows Core Audio enumerations (mmdeviceapi.h, audioclient.h, audiopolicy.h values).
 */
using System;

namespace EvtaZa.CoreAudio
{
	public enum EDataFlow
	{
		eRender,
		eCapture,
		eAll
	}

	public enum ERole
	{
		eConsole,
		eMultimedia,
		eCommunications
	}

	public enum DEVICE_STATE : uint
	{
		UNKNOWN = 0,
		ACTIVE = 0x1,
		DISABLED = 0x2,
		NOTPRESENT = 0x4,
		UNPLUGGED = 0x8
	}

	[Flags]
	public enum CLSCTX : uint
	{
		INPROC_SERVER = 0x1,
		INPROC_HANDLER = 0x2,
		LOCAL_SERVER = 0x4,
		REMOTE_SERVER = 0x10,
		ALL = INPROC_SERVER | INPROC_HANDLER | LOCAL_SERVER | REMOTE_SERVER
	}

	public enum AUDCLNT_SHAREMODE
	{
		SHARED,
		EXCLUSIVE
	}

	[Flags]
	public enum AUDCLNT_BUFFERFLAGS
	{
		NONE = 0,
		DATA_DISCONTINUITY = 0x1,
		SILENT = 0x2,
		TIMESTAMP_ERROR = 0x4
	}

	public enum AudioSessionState
	{
		AudioSessionStateInactive,
		AudioSessionStateActive,
		AudioSessionStateExpired
	}

	public enum AudioSessionDisconnectReason
	{
		DisconnectReasonDeviceRemoval,
		DisconnectReasonServerShutdown,
		DisconnectReasonFormatChanged,
		DisconnectReasonSessionLogoff,
		DisconnectReasonSessionDisconnected,
		DisconnectReasonExclusiveModeOverride
	}
}

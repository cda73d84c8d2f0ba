/*
 * Declares a COM callback that receives each newly created audio session's control interface.
 */
using System.Runtime.InteropServices;

namespace EvtaZa.CoreAudio.Interfaces
{
	[Guid("641DD20B-4D41-49CC-ABA3-174B9477BB08"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IAudioSessionNotification
	{
		void OnSessionCreated(IAudioSessionControl newSession);
	}
}

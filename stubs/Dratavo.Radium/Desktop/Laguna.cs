/*
 * Stand-in of the client program's desktop bridge "Laguna" (Dratavo.exe): the plug-ins raise its voice and
 * window notifications for the program's window; here each Raise* raises a plain event.
 */
using System;
using System.Collections.Generic;
using Dratavo.Common;
using Dratavo.Radium.Voice;

namespace Dratavo.Radium.Desktop.Laguna
{
	public static class Voice
	{
		public static event EventHandler<CEventArgs<float, bool>> VoiceActivationLevelUpdated;
		public static event EventHandler<CEventArgs<string>> TryJoinCall;
		public static event EventHandler<CEventArgs<int>> StartAdHocCall;
		public static event EventHandler<CEventArgs<double>> InputDeviceVolumeUpdated;
		public static event EventHandler<CEventArgs<double>> OutputDeviceVolumeUpdated;
		public static event EventHandler<CEventArgs<VoiceUser>> UserVoiceStateChanged;
		public static event EventHandler<CEventArgs<bool>> ToggleMuteSound;

		public static void RaiseVoiceActivationLevelUpdated(float level, bool save) { VoiceActivationLevelUpdated?.Invoke(null, new CEventArgs<float, bool>(level, save)); }
		public static void RaiseTryJoinCall(string url) { TryJoinCall?.Invoke(null, new CEventArgs<string>(url)); }
		public static void RaiseStartAdHocCall(int channelId) { StartAdHocCall?.Invoke(null, new CEventArgs<int>(channelId)); }
		public static void RaiseInputDeviceVolumeUpdated(double volume) { InputDeviceVolumeUpdated?.Invoke(null, new CEventArgs<double>(volume)); }
		public static void RaiseOutputDeviceVolumeUpdated(double volume) { OutputDeviceVolumeUpdated?.Invoke(null, new CEventArgs<double>(volume)); }
		public static void RaiseUserVoiceStateChanged(VoiceUser user) { UserVoiceStateChanged?.Invoke(null, new CEventArgs<VoiceUser>(user)); }
		public static void RaiseToggleMuteSound(bool muted) { ToggleMuteSound?.Invoke(null, new CEventArgs<bool>(muted)); }
	}

	public static class Window
	{
		public static event EventHandler ShowWindow;

		public static void RaiseShowWindow() { ShowWindow?.Invoke(null, EventArgs.Empty); }
	}
}

namespace Dratavo.Radium.Desktop.Models.Keybind
{
	public class LagunaKeybind
	{
		public int KeybindID { get; set; }

		public List<LagunaInputEventConfig> Binding { get; set; } = new List<LagunaInputEventConfig>();
	}

	public class LagunaInputEventConfig
	{
		public string NativeInputString { get; set; }
	}
}

namespace Dratavo.Radium
{
	/// <summary>The program's key bindings in force.</summary>
	public class InputManager
	{
		public static readonly InputManager Instance = new InputManager();

		public List<Desktop.Models.Keybind.LagunaKeybind> ActiveKeybinds { get; } = new List<Desktop.Models.Keybind.LagunaKeybind>();
	}
}

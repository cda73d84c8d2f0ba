/* Stand-in of the client program's utilities (Dratavo.exe): a string table without entries and a clipboard kept in memory. */
using System;
using System.Collections.Generic;

namespace Dratavo.Radium.Utilities
{
	public static class ResourceUtility
	{
		/// <summary>The program's localised strings; the stand-in has none, so a name without entry is returned as it is.</summary>
		public static readonly Dictionary<string, string> Strings = new Dictionary<string, string>();

		public static string GetResourceString(string name, object[] args)
		{
			string format;
			if (!Strings.TryGetValue(name, out format))
				return name;
			return args == null || args.Length == 0 ? format : string.Format(format, args);
		}
	}

	public static class ClipboardUtility
	{
		public static string Text { get; private set; }

		public static bool Copy(string text)
		{
			if (text == null)
				return false;
			Text = text;
			return true;
		}
	}
}

namespace Dratavo.Radium.Localization
{
	public static class L
	{
		public static string Settings_Voice { get { return Utilities.ResourceUtility.GetResourceString("Settings_Voice", null); } }
	}
}

namespace Dratavo.Radium.Settings
{
	/// <summary>The voice settings; the stand-in keeps no settings file, so there is nothing to reload.</summary>
	public class VoiceSettings
	{
		public static readonly VoiceSettings Instance = new VoiceSettings();

		public void Reload()
		{
		}
	}
}

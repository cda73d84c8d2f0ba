/* Stand-in of the client program's application-wide members (Dratavo.exe): title, URL protocol and command actions kept in memory. */
using System;
using System.Collections.Generic;

namespace Dratavo.Radium
{
	public static class RadiumApp
	{
		public const string ApplicationTitle = "Dratavo";
	}

	/// <summary>URL protocols the program registers itself for (the real program writes them to the registry).</summary>
	public static class ProtocolHandler
	{
		public static readonly Dictionary<string, string> Registered = new Dictionary<string, string>();

		public static void Register(string protocol, string title, string applicationPath, string command)
		{
			Registered[protocol] = "\"" + applicationPath + "\" " + command;
		}
	}

	/// <summary>Named actions (started from a URL or the command line) and their handlers.</summary>
	public static class CommandProcessor
	{
		public static readonly Dictionary<string, Action<string, bool>> Handlers = new Dictionary<string, Action<string, bool>>();

		public static void Register(string actionName, Action<string, bool> handler)
		{
			Handlers[actionName] = handler;
		}
	}

	public static class TauntAction
	{
		public const string ActionName = "Taunt";
	}

	public static class BoostVolumeAction
	{
		public const string ActionName = "BoostVolume";
	}

	public static class FocusAction
	{
		public const string ActionName = "Focus";
	}
}

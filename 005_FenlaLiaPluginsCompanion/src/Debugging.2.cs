using Dratavo.Common.Extensions;
using Dratavo.Logging;
using System.Diagnostics;

namespace FenlaLia.Plugins.Companion
{
	internal class Debugging
	{
		public static void Start(string processName, string logFile = null)
		{
			if (string.IsNullOrEmpty(processName))
				throw new System.ArgumentNullException("processName");

			var si = new ProcessStartInfo("Dratavo.Debugger.exe", CommandLine.Build(new string[2]{ $"{processName}.exe", logFile })) { RedirectStandardOutput = true, UseShellExecute = false, CreateNoWindow = true };
			var p = new Process { StartInfo = si, EnableRaisingEvents = true };
			p.Exited += (s, e) => Logger.Info("Debugger exited");
			if(p.Start())
				Logger.Info("Debugger started");
			else
				Logger.Warn("Unable to start Debugger");
		}
	}
}

/*
 * Launches the debugger executable against the named process's ".exe" with an optional log file.
 * It runs hidden and without the shell, and it logs whether the tool started and when it exits.
 */
using System;
using System.Diagnostics;
using Dratavo.Common.Extensions;
using Dratavo.Logging;

namespace FenlaLia.Plugins.Companion
{
    class Debugging
    {
        public static void Start(string processName, string logFile = null)
        {
            // An empty name is rejected too, since it would make the target a bare ".exe".
            if (string.IsNullOrEmpty(processName)) throw new ArgumentNullException("processName");

            var info = new ProcessStartInfo("Dratavo.Debugger.exe", new[] {
                processName + ".exe",
                logFile,
            }.Build())
            {
                // Output redirection and CreateNoWindow take effect only when UseShellExecute is
                // false.
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true,
            };
            
            Process p = new Process
            {
                StartInfo = info,
                EnableRaisingEvents = true,
            };
            // This handler runs only because EnableRaisingEvents is set above.
            p.Exited += (s, e) => Logger.Info("Debugger exited");

            if (!p.Start())
            {
                Logger.Warn("Unable to start Debugger");
            }
            else
            {
                Logger.Info("Debugger started");
                p.BeginOutputReadLine();
            }
        }
    }
}

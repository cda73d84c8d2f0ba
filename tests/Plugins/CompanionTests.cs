/*
 * Tests the companion plug-in's debugger launcher. An empty process name must be refused. A
 * debugger script in the working folder that writes far more than a pipe buffers must still run to
 * its last step, which touches the log file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using FenlaLia.Plugins.Companion;
using Xunit;

namespace Dratavo.Tests.Plugins
{
	public class CompanionTests
	{
		[Fact]
		public void DebuggingStartRefusesAnEmptyProcessName()
		{
			Assert.Throws<ArgumentNullException>(() => Debugging.Start(""));
		}

		[Fact]
		public void DebuggingStartReadsTheDebuggerOutputSoItRunsToItsEnd()
		{
			// A debugger in the current folder that writes more than a pipe holds, then marks the log file.
			string log = Path.Combine(Path.GetTempPath(), "dratavo-debugger-" + Guid.NewGuid().ToString("N"));
			File.WriteAllText("Dratavo.Debugger.exe", "#!/bin/sh\nyes debugger | head -n 100000\ntouch \"$2\"\n");
			Process.Start("chmod", "+x Dratavo.Debugger.exe").WaitForExit();
			try
			{
				Debugging.Start("game", log);
				// Polls at most 100 times at 100 ms each, about 10 s in all, for the script to
				// create the log.
				for (int i = 0; i < 100 && !File.Exists(log); i++)
					Thread.Sleep(100);
				Assert.True(File.Exists(log));
			}
			finally
			{
				File.Delete("Dratavo.Debugger.exe");
				File.Delete(log);
			}
		}
	}
}

// Test driver (no part of the product): runs ValreZa's UpdateManager.CheckForUpdates once against one server
// (MainWindow calls CheckForUpdatesAsync with two, then starts the client), with its own folder as the install
// folder (the engine works on its entry assembly's folder), prints the events raised and starts nothing.
// Given a version, it first runs PatchUpdater with that version's update of the preferred release type and prints its result.
// Usage: UpdaterHarness.exe <update server url> <preferred release type> <installed release type> [<version to patch the updater to>]
using System;

using Dratavo.UpdaterCore;

namespace Dratavo.Stubs.UpdaterHarness
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			UpdateManager.Instance.UpdateAvailable += (s, e) => Console.WriteLine("UpdateAvailable NeedsUpdate={0} Error={1}", e.NeedsUpdate, e.Error?.Message);
			UpdateManager.Instance.UpdateComplete += (s, e) => Console.WriteLine("UpdateComplete IsComplete={0} Error={1}", e.IsComplete, e.Error?.Message);

			if (args.Length > 3)
			{
				Uri host = new Uri(args[0]);
				AppUpdate update = UpdateManager.Instance.GetAppUpdate(host, (ReleaseTypes)Enum.Parse(typeof(ReleaseTypes), args[1]), new Version(args[3]));
				Console.WriteLine("PatchUpdater={0}", UpdateManager.Instance.PatchUpdater(new Uri[] { host }, update));
			}

			UpdateCheckResult result = UpdateManager.Instance.CheckForUpdates(new Uri[] { new Uri(args[0]) },
				(ReleaseTypes)Enum.Parse(typeof(ReleaseTypes), args[1]), (ReleaseTypes)Enum.Parse(typeof(ReleaseTypes), args[2]), false, true);
			Console.WriteLine("Status={0}", result.Status);
			return 0;
		}
	}
}

/*
 * Stand-in of the client program Dratavo.exe (its code is not in this repository): its Main does only the
 * host's part for plug-ins: compose the IRadiumPlugin exports found in its folder, initialise and load each,
 * run their periodic tasks and print what it loaded. The updater starts this same Dratavo.exe after an update.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using Dratavo.Radium.Overlay;
using Dratavo.Radium.Plugins;

namespace Dratavo.Radium
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			// Named pipes do not work under Mono: there the overlay service is not hosted.
			if (Type.GetType("Mono.Runtime") == null)
				OverlayManager.Instance.Host(new NetNamedPipeBinding(NetNamedPipeSecurityMode.None), "net.pipe://localhost/OverlayService");

			var plugins = PluginManager.Instance.Load(AppDomain.CurrentDomain.BaseDirectory);
			foreach (var plugin in plugins)
				Console.WriteLine("Loaded {0} (initialized: {1}, loaded: {2})", plugin.GetType().FullName, plugin.IsInitialized, plugin.IsLoaded);
			Console.WriteLine("{0} plug-in(s) loaded from {1}", plugins.Count, AppDomain.CurrentDomain.BaseDirectory);

			// Periodic tasks run every second until a line (or the end) of standard input is read.
			using (new Timer(_ => PluginManager.Instance.DoPeriodicTasks(), null, 0, 1000))
				Console.In.ReadLine();
			PluginManager.Instance.Dispose();
			OverlayManager.Instance.Close();
			return 0;
		}
	}
}

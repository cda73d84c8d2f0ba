/*
 * Stand-in of the client program Dratavo.exe (its code is not in this repository): its Main does only the
 * host's part for plug-ins: compose the IGameBehavior and IRadiumPlugin exports found in its folder, initialise
 * and load each plug-in, run their periodic tasks and print what it loaded. The updater starts this same
 * Dratavo.exe after an update.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading;
using Dratavo.Radium.Overlay;
using Dratavo.Radium.Plugins;
using Dratavo.Radium.Voice;

namespace Dratavo.Radium
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			// Named pipes do not work under Mono: there the overlay service is not hosted. The binding is the overlay's own (OverlayClient.CreateBinding).
			if (Type.GetType("Mono.Runtime") == null)
				OverlayManager.Instance.Host(new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)
				{
					CloseTimeout = TimeSpan.FromSeconds(10),
					OpenTimeout = TimeSpan.FromSeconds(10),
					ReceiveTimeout = TimeSpan.MaxValue,
					SendTimeout = TimeSpan.FromMinutes(5),
					MaxBufferPoolSize = 0x4000000L,
					MaxBufferSize = 0x4000000,
					MaxReceivedMessageSize = 0x4000000L
				}, "net.pipe://localhost/OverlayService");

			// Where an auto-match is joined: the "VoiceServerAddress" and "VoiceServerPorts" (comma-separated) settings in App.config.
			VoiceManager.Instance.ServerAddress = IPAddress.Parse(ConfigurationManager.AppSettings["VoiceServerAddress"]);
			VoiceManager.Instance.ServerPorts = ConfigurationManager.AppSettings["VoiceServerPorts"].Split(',').Select(int.Parse).ToArray();

			// The game behaviours beside the program first: the plug-ins' queued game commands use them.
			var catalog = PluginManager.CreateCatalog(AppDomain.CurrentDomain.BaseDirectory);
			foreach (var behavior in GameBehaviorManager.Instance.Load(catalog))
				Console.WriteLine("Loaded game behaviour {0} (game {1})", behavior.GetType().FullName, behavior.GameID);

			var plugins = PluginManager.Instance.Load(catalog);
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

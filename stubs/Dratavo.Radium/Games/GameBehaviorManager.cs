/* Stand-in of the client program's game behaviour manager (Dratavo.exe): composes the IGameBehavior exports and feeds each its game's process and file events. */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using Dratavo.Logging;
using Dratavo.Radium.Overlay.Hooking;

namespace Dratavo.Radium.Overlay
{
	public class GameBehaviorManager
	{
		public static readonly GameBehaviorManager Instance = new GameBehaviorManager();

		readonly Dictionary<int, IGameBehavior> behaviors = new Dictionary<int, IGameBehavior>();
		readonly Dictionary<ProcessEventArgs, FileSystemWatcher> running = new Dictionary<ProcessEventArgs, FileSystemWatcher>();
		CompositionContainer container;

		/// <summary>The behaviour of the game, null when no behaviour knows it.</summary>
		public IGameBehavior this[int gameID]
		{
			get
			{
				IGameBehavior behavior;
				lock (behaviors)
					return behaviors.TryGetValue(gameID, out behavior) ? behavior : null;
			}
		}

		public void Load(ComposablePartCatalog catalog)
		{
			container = new CompositionContainer(catalog);
			lock (behaviors)
				foreach (IGameBehavior behavior in container.GetExportedValues<IGameBehavior>())
					behaviors[behavior.GameID] = behavior;
		}

		/// <summary>A game process started: its behaviour updates and follows the files of the install folder.</summary>
		public void ProcessStarted(ProcessEventArgs e)
		{
			IGameBehavior behavior = this[e.Config.GameID];
			if (behavior == null)
				return;
			FileSystemWatcher watcher = null;
			if (Directory.Exists(e.InstallPath))
			{
				watcher = new FileSystemWatcher(e.InstallPath) { IncludeSubdirectories = true };
				FileSystemEventHandler changed = (sender, args) => Run(() => behavior.OnFileChanged(sender, args));
				watcher.Created += changed;
				watcher.Changed += changed;
				watcher.EnableRaisingEvents = true;
			}
			lock (running)
				running[e] = watcher;
			Run(() => behavior.Update(e));
		}

		/// <summary>The periodic update of the behaviours of the running games.</summary>
		public void Update()
		{
			List<ProcessEventArgs> processes;
			lock (running)
				processes = new List<ProcessEventArgs>(running.Keys);
			foreach (ProcessEventArgs e in processes)
			{
				IGameBehavior behavior = this[e.Config.GameID];
				Run(() => behavior.Update(e));
			}
		}

		public void ProcessExited(ProcessEventArgs e)
		{
			FileSystemWatcher watcher;
			lock (running)
			{
				if (!running.TryGetValue(e, out watcher))
					return;
				running.Remove(e);
			}
			if (watcher != null)
				watcher.Dispose();
			Run(() => this[e.Config.GameID].ProcessExited(e));
		}

		static void Run(Action action)
		{
			try
			{
				action();
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Game behaviour failed");
			}
		}
	}
}

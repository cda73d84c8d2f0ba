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

		/// <summary>The behaviour of the game; a plain default one, which finds nothing, when no behaviour knows it.</summary>
		public IGameBehavior this[int gameID]
		{
			get
			{
				IGameBehavior behavior;
				lock (behaviors)
				{
					if (!behaviors.TryGetValue(gameID, out behavior))
						behaviors[gameID] = behavior = new DefaultBehavior(gameID);
					return behavior;
				}
			}
		}

		/// <summary>Composes the behaviours the catalog exports and returns them.</summary>
		public IList<IGameBehavior> Load(ComposablePartCatalog catalog)
		{
			container = new CompositionContainer(catalog);
			var loaded = new List<IGameBehavior>(container.GetExportedValues<IGameBehavior>());
			lock (behaviors)
				foreach (IGameBehavior behavior in loaded)
					behaviors[behavior.GameID] = behavior;
			return loaded;
		}

		/// <summary>A game process started: its behaviour updates and follows the files of the install folder.</summary>
		public void ProcessStarted(ProcessEventArgs e)
		{
			IGameBehavior behavior = this[e.Config.GameID];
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

		class DefaultBehavior : GameBehaviorBase
		{
			readonly int gameID;

			public DefaultBehavior(int gameID)
			{
				this.gameID = gameID;
			}

			public override int GameID
			{
				get { return gameID; }
			}

			protected override void Update(string installPath, string binPath)
			{
			}
		}
	}
}

/* Stand-in of the client program's plug-in host (Dratavo.exe): MEF-composes the IRadiumPlugin exports of the assemblies in a folder. */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;
using Dratavo.Logging;

namespace Dratavo.Radium.Plugins
{
	public interface IRadiumPlugin
	{
		bool IsBusy { get; }
		bool IsInitialized { get; set; }
		bool IsLoaded { get; set; }
		void Initialize();
		void Load();
		void DoPeriodicTasks();
	}

	public class PluginManager : IDisposable
	{
		public static readonly PluginManager Instance = new PluginManager();

		public readonly List<IRadiumPlugin> Plugins = new List<IRadiumPlugin>();

		public event EventHandler ApplicationUpdate;

		public event EventHandler<Dratavo.Common.CEventArgs<string>> SettingsRequested;

		/// <summary>Composes the plug-ins the catalog (CreateCatalog of a folder) exports, then initialises and loads each.</summary>
		public List<IRadiumPlugin> Load(ComposablePartCatalog catalog)
		{
			var loaded = new CompositionContainer(catalog).GetExportedValues<IRadiumPlugin>().ToList();
			foreach (var plugin in loaded)
			{
				plugin.Initialize();
				plugin.Load();
			}
			Plugins.AddRange(loaded);
			return loaded;
		}

		/// <summary>The parts of the assemblies in the folder; an assembly whose parts can't be read (a missing dependency) is skipped.</summary>
		public static AggregateCatalog CreateCatalog(string folder)
		{
			var catalog = new AggregateCatalog();
			foreach (var file in Directory.GetFiles(folder, "*.dll"))
			{
				try
				{
					var assemblyCatalog = new AssemblyCatalog(file);
					assemblyCatalog.Parts.ToArray();
					catalog.Catalogs.Add(assemblyCatalog);
				}
				catch (Exception ex)
				{
					Logger.Debug(ex, "Skipped " + file);
				}
			}
			return catalog;
		}

		public void DoPeriodicTasks()
		{
			foreach (var plugin in Plugins.ToArray())
			{
				try
				{
					plugin.DoPeriodicTasks();
				}
				catch (Exception ex)
				{
					Logger.Error(ex, plugin.GetType().Name);
				}
			}
		}

		public void ShowSettings(string section, object context)
		{
			SettingsRequested?.Invoke(this, new Dratavo.Common.CEventArgs<string>(section));
		}

		public void Dispose()
		{
			foreach (var plugin in Plugins.OfType<IDisposable>())
				plugin.Dispose();
			Plugins.Clear();
		}
	}
}

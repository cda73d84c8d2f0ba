using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Dratavo.Logging;

namespace Dratavo.Common.IO
{
	/// <summary>Follows the log files of one name in a folder: the lines already there, then each time a file grows the lines added since the last read, go to the callback with the file's path.</summary>
	public class LogFileWatcher
	{
		static readonly LogCategory Log = new LogCategory("LogFileWatcher");

		private readonly Action<string, List<string>> _linesAdded;
		private readonly Dictionary<string, long> _offsets = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
		private readonly FileSystemWatcher _watcher;

		public LogFileWatcher(string folder, string fileName, Action<string, List<string>> linesAdded, SearchOption searchOption)
		{
			_linesAdded = linesAdded;
			foreach (string file in Directory.GetFiles(folder, fileName, searchOption))
				Read(file);
			_watcher = new FileSystemWatcher(folder, fileName) { IncludeSubdirectories = searchOption == SearchOption.AllDirectories };
			_watcher.Created += OnFileChanged;
			_watcher.Changed += OnFileChanged;
			_watcher.EnableRaisingEvents = true;
		}

		private void OnFileChanged(object sender, FileSystemEventArgs e)
		{
			try
			{
				Read(e.FullPath);
			}
			catch (Exception ex)
			{
				Log.Warn(ex, "Failed reading log file " + e.FullPath);
			}
		}

		// Reads the complete lines after the file's last offset; a file shorter than that offset was started anew.
		private void Read(string path)
		{
			lock (_offsets)
			{
				long offset;
				_offsets.TryGetValue(path, out offset);
				byte[] data;
				using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
				{
					if (stream.Length < offset)
						offset = 0;
					stream.Position = offset;
					data = new byte[stream.Length - offset];
					int read = 0, count;
					while (read < data.Length && (count = stream.Read(data, read, data.Length - read)) > 0)
						read += count;
				}
				int end = Array.LastIndexOf(data, (byte)'\n') + 1;
				_offsets[path] = offset + end;
				if (end == 0)
					return;
				List<string> lines = new List<string>(Encoding.UTF8.GetString(data, 0, end - 1).Split('\n'));
				for (int i = 0; i < lines.Count; i++)
					lines[i] = lines[i].TrimEnd('\r');
				_linesAdded(path, lines);
			}
		}
	}
}

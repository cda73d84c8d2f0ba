/* Stand-in of the client program's process events (Dratavo.exe): a watched game process, its settings and state. */
using System;

namespace Dratavo.Radium.Overlay.Hooking
{
	public class ProcessEventArgs : EventArgs
	{
		public ProcessEventArgs(ProcessConfig config, string fileName, string installPath)
		{
			Config = config;
			FileName = fileName;
			InstallPath = installPath;
		}

		public ProcessConfig Config { get; private set; }

		/// <summary>The full path of the process's executable.</summary>
		public string FileName { get; private set; }

		/// <summary>The folder the game is installed in.</summary>
		public string InstallPath { get; private set; }

		public GameStates GameState { get; set; }
	}
}

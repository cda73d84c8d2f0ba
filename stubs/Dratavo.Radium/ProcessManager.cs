/* Stand-in of the client program's process manager (Dratavo.exe): the game processes it watches. */
using System.Collections.Generic;
using Dratavo.Radium.Overlay.Hooking;

namespace Dratavo.Radium
{
	public class ProcessManager
	{
		public static readonly ProcessManager Instance = new ProcessManager();

		public List<ProcessEventArgs> Watching { get; } = new List<ProcessEventArgs>();
	}
}

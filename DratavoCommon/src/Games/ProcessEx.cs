using System;
using System.Diagnostics;

namespace Dratavo.Common
{
	/// <summary>A process handle that is released when disposed.</summary>
	public class ProcessEx : IDisposable
	{
		private readonly Process _process;

		private ProcessEx(Process process)
		{
			_process = process;
		}

		public static ProcessEx GetCurrentProcess()
		{
			return new ProcessEx(Process.GetCurrentProcess());
		}

		/// <summary>The full path of the process's executable.</summary>
		public string MainModuleFileName
		{
			get { return _process.MainModule.FileName; }
		}

		public void Dispose()
		{
			_process.Dispose();
		}
	}
}

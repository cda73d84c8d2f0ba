using System;
using System.Threading.Tasks;
using Dratavo.Logging;

namespace Dratavo.Common.Extensions
{
	public static class TaskEx
	{
		/// <summary>Runs the action on the thread pool; an exception it throws is logged, not rethrown.</summary>
		public static Task TryRun(Action action, string message = null, params object[] args)
		{
			return Task.Run(() =>
			{
				try
				{
					action();
				}
				catch (Exception ex)
				{
					Logger.Error(ex, message, args);
				}
			});
		}
	}
}

using System;
using System.Windows;
using System.Windows.Threading;

namespace Dratavo.Common
{
	/// <summary>Runs work on the application's UI thread.</summary>
	public static class AppHelper
	{
		private static Dispatcher UiDispatcher
		{
			get { return Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher; }
		}

		/// <summary>Runs the action on the UI thread and waits for it (at once when already there).</summary>
		public static void Invoke(Action action)
		{
			var dispatcher = UiDispatcher;
			if (dispatcher.CheckAccess())
				action();
			else
				dispatcher.Invoke(action);
		}

		/// <summary>Queues the action on the UI thread.</summary>
		public static void BeginInvoke(Action action)
		{
			UiDispatcher.BeginInvoke(action);
		}

		/// <summary>Queues the action on the UI thread at the given priority.</summary>
		public static void BeginInvoke(DispatcherPriority priority, Action action)
		{
			UiDispatcher.BeginInvoke(priority, action);
		}
	}
}

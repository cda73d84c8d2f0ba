using System.Reflection;
using System.Windows;

namespace Dratavo.Common.Extensions
{
	public static class WindowExtensions
	{
		private static readonly FieldInfo _showingAsDialog = typeof(Window).GetField("_showingAsDialog", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>True when the window is shown, not minimized and the active window.</summary>
		public static bool IsReallyFocused(this Window window)
		{
			return window.IsVisible && window.WindowState != WindowState.Minimized && window.IsActive;
		}

		/// <summary>Restores and shows the window; brings it to the front when <paramref name="activate"/> is set.</summary>
		public static void ShowFocus(this Window window, bool activate)
		{
			if (window.WindowState == WindowState.Minimized)
				window.WindowState = WindowState.Normal;
			if (!window.IsVisible)
				window.Show();
			if (activate)
				window.Activate();
		}

		/// <summary>True when the window was opened with ShowDialog and is still showing as a dialog.</summary>
		public static bool IsModal(this Window window)
		{
			return _showingAsDialog != null && (bool)_showingAsDialog.GetValue(window);
		}
	}
}

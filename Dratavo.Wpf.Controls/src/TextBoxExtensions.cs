/*
 * Gives a text box focus, keyboard focus included, through FocusSafely, then queues selecting all
 * of its text when it is not empty.
 */
using System.Windows.Controls;
using System.Windows.Threading;

namespace Dratavo.Wpf.Controls {
	public static class TextBoxExtensions {
		public static void FocusInput(this TextBox textBox) {
			if (textBox == null)
				return;

			textBox.FocusSafely(true);
			Dratavo.Common.AppHelper.BeginInvoke(DispatcherPriority.ContextIdle, () => {
				if (textBox.Text != string.Empty) {
					textBox.SelectAll();
				}
			});
		}
	}
}

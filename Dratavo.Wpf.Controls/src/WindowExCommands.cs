/*
 * Declares three static routed UI commands (minimize, maximize/restore toggle and close) that
 * WindowEx binds to its handler whenever its template is applied.
 */
using System.Windows.Input;

namespace Dratavo.Wpf.Controls
{
    public class WindowExCommands
    {
        public WindowExCommands() {
        }

        public static readonly ICommand MinimizeWindow = new RoutedUICommand("Minimize Window", "MinimizeWindowCommand", typeof(WindowExCommands));
        public static readonly ICommand MaximizeWindow = new RoutedUICommand("Maximize Window", "MaximizeWindowCommand", typeof(WindowExCommands));
        public static readonly ICommand CloseWindow = new RoutedUICommand("Close Window", "CloseWindow", typeof(WindowExCommands));
    }
}

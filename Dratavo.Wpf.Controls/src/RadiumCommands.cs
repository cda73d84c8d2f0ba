/*
 * Exposes one static routed UI command, CopyHyperlink, named and labeled CopySelection; it has no
 * handler of its own, so a CommandBinding must supply the behavior.
 */
using System.Windows.Input;

namespace Dratavo.Wpf.Controls
{
    public class RadiumCommands
    {
        public RadiumCommands()
        {
        }

        public static readonly RoutedUICommand CopyHyperlink = new RoutedUICommand(@"CopySelection",
            @"CopySelection", typeof(RadiumCommands));
    }
}

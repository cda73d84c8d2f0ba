/*
 * Selects how VirtualizingTilePanel derives tile size from a sizing behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dratavo.Wpf.Controls
{
    public enum ClampMode
    {
        None,

        WidthToHeight,

        HeightToWidth
    }
}

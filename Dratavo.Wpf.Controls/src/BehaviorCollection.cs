/*
 * A list of sizing behaviors, the type of VirtualizingTilePanel.SizingBehaviors.
 */
using System.Collections.Generic;

namespace Dratavo.Wpf.Controls
{
    public class BehaviorCollection : List<TilePanelSizingBehavior>
    {
    }
}

/*
 * Serializable list of installed add-ons that adds no members to its BaseObservableCollection
 * base.
 */
using System;

namespace Dratavo.Radium.Addons.Migration.ModelsV5
{
    [Serializable]
    internal class CObservableAddOnList : BaseObservableCollection<CInstalledAddOn>
    {
    }
}

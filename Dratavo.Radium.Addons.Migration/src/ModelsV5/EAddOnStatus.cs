/*
 * Status codes with gaps in the numbering, so 0, 1, 2, 8 and 9 name no member.
 */
namespace Dratavo.Radium.Addons.Migration.ModelsV5
{
    internal enum EAddOnStatus
    {
        OutOfDate = 3,
        RecentlyUpdated = 4,
        Normal = 5,
        WorkingCopy = 6,
        Ignored = 7,
        Pending = 10
    }

}

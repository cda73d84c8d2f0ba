/*
 * Project status values Normal, Hidden and Deleted, numbered from one.
 */
namespace Dratavo.AddOns
{
    public enum ProjectStatus
    {
        Normal = 1,
        Hidden = 2,
        Deleted = 3
    }
}

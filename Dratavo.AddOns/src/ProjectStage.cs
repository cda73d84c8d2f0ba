/*
 * Project stage values numbered from one to eight; a default zero matches none of them.
 */
namespace Dratavo.AddOns
{
    public enum ProjectStage
    {
        Alpha = 1,
        Beta = 2,
        Deleted = 3,
        Inactive = 4,
        Mature = 5,
        Planning = 6,
        Release = 7,
        Abandoned = 8
    }
}

/*
 * File release kinds, with the same names and values as GameInstanceFileType.
 */
namespace Dratavo.AddOns
{
    public enum FileType
    {
        Release = 1,
        Beta = 2,
        Alpha = 3
    }
}

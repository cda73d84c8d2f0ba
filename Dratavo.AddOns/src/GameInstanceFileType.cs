/*
 * Release kinds with the same names and values as FileType.
 */
namespace Dratavo.AddOns
{
    public enum GameInstanceFileType
    {
        Release = 1,
        Beta = 2,
        Alpha = 3
    }
}

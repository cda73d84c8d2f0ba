/*
 * Platform kinds from one to five, where Windows is a separate value from Windows32 and Windows64.
 */
namespace Dratavo.AddOns
{
    public enum GamePlatformType
    {
        Generic = 1,
        Windows32 = 2,
        Windows64 = 3,
        Windows = 4,
        OSX = 5
    }
}

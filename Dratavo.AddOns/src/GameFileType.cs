/*
 * Kinds of game file entries, numbered from one to four.
 */
namespace Dratavo.AddOns
{
    public enum GameFileType
    {
        Generic = 1,
        Game = 2,
        Launcher = 3,
        ProfilerLockCheck = 4
    }
}

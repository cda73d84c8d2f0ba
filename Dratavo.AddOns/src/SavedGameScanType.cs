/*
 * Scan kinds Event and Poll, numbered one and two.
 */
namespace Dratavo.AddOns
{
    public enum SavedGameScanType
    {
        Event = 1,
        Poll = 2
    }
}

/*
 * Values count hours, so Daily is 24 and Weekly is 7 × 24 = 168, while Complete is -1.
 */
namespace Dratavo.AddOns
{
    public enum FeedTimespan
    {
        Complete = (-1),
        Hourly = 1,
        Daily = 24,
        Weekly = 168
    }
}

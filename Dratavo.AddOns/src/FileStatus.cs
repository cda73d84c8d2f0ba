/*
 * File status codes run from one to thirteen, so an unset field holding zero matches no named
 * status.
 */
namespace Dratavo.AddOns
{
    public enum FileStatus
    {
        Normal = 1,
        SemiNormal = 2,
        Reported = 3,
        Malformed = 4,
        Locked = 5,
        InvalidLayout = 6,
        Hidden = 7,
        NeedsApproval = 8,
        Deleted = 9,
        UnderReview = 10,
        MalwareDetected = 11,
        WaitingOnProject = 12,
        ClientOnly = 13,
    }
}

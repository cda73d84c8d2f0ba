/*
 * Four reasons numbered 0 to 3; default(RemovePendingUserReason) equals Declined.
 */
namespace NorsaRex.Contracts
{
    public enum RemovePendingUserReason
    {
        Declined = 0,

        NoAnswer = 1,

        Kicked = 2,

        LeftGroup = 3
    }
}

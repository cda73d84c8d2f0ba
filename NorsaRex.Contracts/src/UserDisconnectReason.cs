/*
 * Five disconnect reasons numbered 0 to 4; an unset value reads as Kicked.
 */
namespace NorsaRex.Contracts
{
    public enum UserDisconnectReason
    {
        Kicked = 0,

        Duplicate = 1,

        CallEnded = 2,

        NoAnswer = 3,

        LeftGroup = 4
    }
}

/*
 * Named codes numbered 1 to 4; default(ChatMessageStatus) is 0, which matches no member.
 */
namespace NorsaRex.Contracts
{
    public enum ChatMessageStatus
    {
        Successful = 1,

        FloodControl = 2,

        MessageTooLarge = 3,

        Error = 4
    }
}

/*
 * Five instance types numbered 1 to 5; the default value 0 matches no member.
 */
namespace NorsaRex.Contracts
{
    public enum VoiceInstanceType
    {
        AdHoc = 1,

        AutoMatch = 2,

        Friend = 3,

        Group = 4,

        MultiFriend = 5
    }
}

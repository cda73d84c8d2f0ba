/*
 * Avatar status values start at one, so a default zero matches no member.
 */
namespace Dratavo.AddOns
{
    public enum AvatarStatus
    {
        Normal = 1,
        Deleted = 2,
        Generated = 3
    }
}

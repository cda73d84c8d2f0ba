/*
 * Dependency kinds start at one, so a default zero matches no member.
 */
namespace Dratavo.AddOns
{
    public enum DependencyType
    {
        Required = 1,
        Optional = 2,
        Embedded = 3
    }
}

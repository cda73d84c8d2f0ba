/*
 * Package kinds numbered from one to six.
 */
namespace Dratavo.AddOns
{
    public enum PackageTypes
    {
        Folder = 1,
        Ctoc = 2,
        SingleFile = 3,
        Cmod2 = 4,
        ModPack = 5,
        Mod = 6
    }
}

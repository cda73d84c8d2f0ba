/*
 * Four package kinds numbered 1 to 4, so the default 0 names none of them.
 */
namespace Dratavo.Radium.Addons.Migration.ModelsV5
{
    internal enum EPackageType
    {
        Folder = 1,
        Ctoc = 2,
        SingleFile = 3,
        Cmod2 = 4
    }
}

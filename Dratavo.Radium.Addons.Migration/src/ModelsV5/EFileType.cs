/*
 * File channels numbered 1 to 3; CGameInstance starts its preferred release type at Release.
 */
namespace Dratavo.Radium.Addons.Migration.ModelsV5
{
    internal enum EFileType
    {
        Release = 1,
        Beta = 2,
        Alpha = 3
    }
}

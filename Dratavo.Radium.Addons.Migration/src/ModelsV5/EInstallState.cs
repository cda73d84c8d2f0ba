/*
 * Install progress states, with None at 0, so the default value of this type is None.
 */
namespace Dratavo.Radium.Addons.Migration.ModelsV5
{
    internal enum EInstallState
    {
        None = 0,
        Queued = 1,
        GettingToken = 2,
        Downloading = 3,
        Unzipping = 4,
        Failed = 5,
        Complete = 6
    }
}

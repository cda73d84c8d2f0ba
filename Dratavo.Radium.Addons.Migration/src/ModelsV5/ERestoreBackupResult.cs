/*
 * Restore outcomes take implicit numbers from 0, so the default value of this type is Successful.
 */
namespace Dratavo.Radium.Addons.Migration.ModelsV5
{
    internal enum ERestoreBackupResult
    {
        Successful,
        NoChangedDetected,
        Failed,
        DestinationNotFound,
        DownloadFailed
    }
}

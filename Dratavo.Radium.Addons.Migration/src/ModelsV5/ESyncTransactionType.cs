/*
 * Step kinds used by CSyncTransaction; implicit numbering makes Install the default 0.
 */
namespace Dratavo.Radium.Addons.Migration.ModelsV5
{
    internal enum ESyncTransactionType
    {
        Install,
        Delete,
        Update,
    }
}

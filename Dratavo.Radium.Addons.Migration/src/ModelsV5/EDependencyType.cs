/*
 * Three dependency kinds numbered from 1, so the default 0 names none of them.
 */
namespace Dratavo.Radium.Addons.Migration.ModelsV5
{
    internal enum EDependencyType
    {
        Required = 1,
        Optional = 2,
        Embedded = 3
    }
}

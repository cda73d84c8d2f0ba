/*
 * Two hint kinds numbered from 1, so a default zero value matches neither.
 */
namespace Dratavo.AddOns
{
    public enum HintType
    {
        Registry = 1,
        FilePath = 2
    }
}

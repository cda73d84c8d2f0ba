/*
 * Hint kinds Registry and FilePath, with the same values as HintType.
 */
namespace Dratavo.AddOns
{
    public enum EHintType
    {
        Registry = 1,
        FilePath = 2
    }
}

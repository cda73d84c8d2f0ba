/*
 * Bit flags that may be combined with OR; None, being zero, sets no option.
 */
using System;

namespace Dratavo.AddOns
{
    [Flags]
    public enum HintOption
    {
        None = 0,
        IncludeSubFolders = 1,
        FolderOnly = 2
    }
}

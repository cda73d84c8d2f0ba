using System;
using System.Collections.ObjectModel;

// Written from their callers in ModelsV5 (no members are read there): the old saved shapes
// they name without a using, so they live in this namespace.
namespace Dratavo.Radium.Addons.Migration.ModelsV5
{
    [Serializable]
    internal class BaseObservableCollection<T> : ObservableCollection<T>
    {
    }

    [Serializable]
    internal class CAddOnFile
    {
    }

    [Serializable]
    internal class CAddOnSettingsProfile
    {
    }
}

// Imported by CGameInstance.cs; nothing in the compiled files uses a type from it.
namespace Dratavo.ClientService.Models
{
}

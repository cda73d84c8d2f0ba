using System;
using System.Collections.ObjectModel;

// Old saved shapes the ModelsV5 classes name without a using (no members are read there),
// so they live in this namespace.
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

/*
 * Serializable sync settings for one game instance; new objects have auto-sync on, and auto-delete
 * and saved-variable backup off.
 */
using System;

namespace Dratavo.Radium.Addons.Migration.ModelsV5
{
    [Serializable]
    internal class CSyncProfile
    {
        public bool mPreferenceEnabled;
        public int mGameInstanceId;
        public int mSyncProfileID;
        public bool mPreferenceAutoSync = true;
        public System.Nullable<bool> mPreferenceAutoDelete = false;
        public System.Nullable<bool> mPreferenceBackupSavedVariables = false;
        public DateTime mLastSyncDate = DateTime.MinValue;
        public CAddOnSettingsProfile mSavedVariablesProfile;

        public CSyncProfile() { }

        /// <summary>
        /// Chains to the parameterless constructor, then records the owning game instance id; field
        /// initializers run with either constructor.
        /// </summary>
        public CSyncProfile(int instanceId) : this()
        {
            this.mGameInstanceId = instanceId;
        }
    }
}

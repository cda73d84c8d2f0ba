/*
 * Serializable record of one add-on installed in a game instance: the add-on and file ids,
 * per-add-on preferences, install and update times, a status and match flags.
 */
using System;

namespace Dratavo.Radium.Addons.Migration.ModelsV5
{
    [System.Serializable]
    internal class CInstalledAddOn
    {
        public int mGameInstanceId;
        public int mAddOnId;
        public string ManifestName { get; set; }
        public CAddOnFile mInstalledFile;
        public EFileType mPreferredReleaseType;
        public bool mPreferenceAlternateFile;
        public bool mPreferenceIsIgnored;
        public bool? mPreferenceAutoInstallUpdates;
        public DateTime mDateInstalled;
        public DateTime mDateUpdated;
        public EAddOnStatus mStatus;
        public bool mIsModified;
        public bool mIsWorkingCopy;
        public bool mIsFuzzyMatch;

        public CInstalledAddOn()
        {
            setDefaults();
        }

        /// <summary>
        /// Both dates come from a single UtcNow reading, so a new record has mDateUpdated equal to
        /// mDateInstalled; the status starts at Normal and the add-on id at 0.
        /// </summary>
        private void setDefaults()
        {
            this.mDateInstalled = DateTime.UtcNow;
            this.mDateUpdated = mDateInstalled;
            this.mAddOnId = 0;
            this.mStatus = EAddOnStatus.Normal;
            this.mPreferenceIsIgnored = false;
        }
    }
}

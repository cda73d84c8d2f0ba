/*
 * Serializable data holders for one game installation: its ids, install path, installed add-on
 * list, cached folder scans, stored grid and shop settings, per-instance preferences, a sync
 * profile and usage counters. CGameInstance keeps all of this in public fields with no logic of
 * its own, and owns one CSyncProfile and one CGameMetric. CGameMetric is a data contract, so
 * DataContractSerializer writes only its DataMember properties. Field initializers set defaults
 * only on objects built with new; a deserializer that skips constructors fills the fields from the
 * stored data instead.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Dratavo.ClientService.Models;
using Dratavo.AddOns;
using Dratavo.Logging;

namespace Dratavo.Radium.Addons.Migration.ModelsV5
{
    [Serializable]
    internal class CGameInstance
    {
        /// <summary>
        /// Each object built with new gets a freshly generated GUID in text form, so separately
        /// created instances do not share this value.
        /// </summary>
        public string mGuid = System.Guid.NewGuid().ToString();
        public int mId;
        public int mGameTypeId;
        public string mInstallPath;
        public string mName;
        public CObservableAddOnList mInstalledAddOns;
        public List<CScanResult> mCachedScans;
        public bool mIsValid;
        public string mDataGridSettings;
        public string mServerBrowserGridSettings;
        public string mShopSettings;
        public bool mIsEnabled;
        public int mSortOrder;
        public bool mIsPTR;
        /// <summary>
        /// Nullable so that null, true and false are three distinct stored states; new objects
        /// start at true, as do the next two preferences.
        /// </summary>
        public System.Nullable<bool> mPreferenceQuickDeleteLibraries = true;
        public System.Nullable<bool> mPreferenceDeleteSavedVariables = true;
        public System.Nullable<bool> mPreferenceProcessFileCommands = true;
        public EFileType mPreferenceReleaseType = EFileType.Release;
        public bool mPreferenceAlternateFile;
        public bool mPreferenceUploadProfile;
        public bool mPreferenceAutoInstallUpdates;
        public bool _isBeta;
        /// <summary>
        /// Built with the parameterless constructor, so its mGameInstanceId stays 0 until something
        /// assigns it.
        /// </summary>
        public CSyncProfile mAddonSyncProfile = new CSyncProfile();
        public bool mPreferenceShowAddOnInfo = true;
        public CGameMetric mMetrics;
        public DateTime mLastPreviousMatchUpdate = DateTime.MinValue;
        public bool mIsDefault;
    }

    [Serializable]
    [DataContract]
    internal class CGameMetric
    {
        [DataMember]
        public int GameId { get; set; }
        [DataMember]
        public int TimesSelected { get; set; }
        [DataMember]
        public int InfoClickWebsite { get; set; }
        [DataMember]
        public int InfoClickChangeLog { get; set; }
        [DataMember]
        public int InfoClickDescription { get; set; }
        [DataMember]
        public int InfoClickDonate { get; set; }
        [DataMember]
        public int PlayButtonClick { get; set; }
        [DataMember]
        public int LocalSavesCount { get; set; }
        [DataMember]
        public int InstanceCount { get; set; }
        [DataMember]
        public List<String> TabsUsed
        {
            get { return _tabsUsed; }
            set { _tabsUsed = value; }
        }
        [DataMember]
        public int SnapshotCount { get; set; }
        [DataMember]
        public int ColumnCount { get; set; }


        /// <summary>
        /// Starts as an empty list so that TabsUsed on a newly built object returns a list rather
        /// than null.
        /// </summary>
        private List<string> _tabsUsed = new List<string>();
    }
}

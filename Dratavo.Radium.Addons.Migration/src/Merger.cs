/*
 * Combines two sets of add-on game instance data, labelled v5 and v6, into one, mostly by copying
 * or combining v5 values into the v6 objects and returning those. Game instances are paired by
 * install path and installed add-ons by parent add-on ID. Each matched pair runs down a chain of
 * merge methods for preferences, metrics, sync profile, settings profile and installed add-ons.
 * Every merge method returns the other argument when one side is null. Flags are combined with OR
 * or AND, dates by earliest or latest, counters by sum, and optional preferences through
 * MostRecentPreference, which favours v6.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Imaging;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using Dratavo.Logging;
using Dratavo.Radium;
using Dratavo.Radium.AddonMatching;
using Dratavo.Radium.AddonSync;
using Dratavo.Radium.PackageFormats;
using ClientModels = Dratavo.ClientService.Models;
using Dratavo.Radium.Enumerations;
using Dratavo.Radium.Games;
using Dratavo.AddOns;

namespace Dratavo.Radium.Addons.Migration
{
	public class Merger
	{
		#region !! TEST METHODS !!

		public static AddonGameInstance[] TestMerge( AddonGameInstance[] v5Models, AddonGameInstance[] v6Models )
		{
			return TestMergeGameInstances( v5Models, v6Models );
		}

		#endregion

		#region Load

		public static AddonGameInstance[] Load( string path )
		{
			FileInfo dstFile = new FileInfo( path );
			// A missing file yields null rather than an empty array, so callers must check before
			// use.
			if( !dstFile.Exists )
			{
				Logger.Info( "Unable to load game instances from disk. No file was found at: " + path );
				return null;
			}

			AddonGameInstance[] loadedInstances;
			using( StreamReader sr = new StreamReader( path ) )
			{
				// Uses default serializer settings; the file must hold a JSON array of
				// AddonGameInstance objects.
				JsonSerializer serializer = new JsonSerializer();
				loadedInstances = (AddonGameInstance[])serializer.Deserialize( sr, typeof( AddonGameInstance[] ) );
			}

			return loadedInstances;
		}

		#endregion

		#region Misc. Helpers

		private static AddonGameInstance[] TestMergeGameInstances( AddonGameInstance[] v5s, AddonGameInstance[] v6s )
		{
			// AreGameInstancesEqual is passed as the matching test and MergeGameInstance as the
			// combiner for matched pairs.
			AddonGameInstance[] result = v5s.Union( v6s, AreGameInstancesEqual, MergeGameInstance ).ToArray();

			// Leaves one default unless the result is empty: with defaults at positions 0 and 2,
			// position 2 is cleared; with none, position 0 is set; an empty result gets no
			// default.
			AddonGameInstance[] defaultInstances = result.Where( i => i.IsDefaultInstance ).ToArray();
			if( defaultInstances.Any() )
			{
				foreach( AddonGameInstance gameInstance in defaultInstances.Skip( 1 ) )
				{
					gameInstance.IsDefaultInstance = false;
				}
			}
			else if( result.Any() )
			{
				result.First().IsDefaultInstance = true;
			}

			return result;
		}

		public static bool AreGameInstancesEqual( AddonGameInstance v5, AddonGameInstance v6 )
		{
			// Instances match only on InstallPath; no other field is compared.
			return v5.InstallPath == v6.InstallPath;
		}

		#endregion

		#region Merge AddonGameInstance

		/// <summary>
		/// Changes and returns v6, reading v5 only.
		/// </summary>
		internal static AddonGameInstance MergeGameInstance( AddonGameInstance v5, AddonGameInstance v6 )
		{
			if( v5 == null )
			{
				return v6;
			}
			else if( v6 == null )
			{
				return v5;
			}

			// The merged instance is enabled only when both sides were enabled.
			v6.SetPrivateField<AddonGameInstance, bool>( "_isEnabled", v5.IsEnabled && v6.IsEnabled );
			// The default flag comes from v5 outright, as do the upload preference, PTR flag and
			// sort order further down.
			v6.IsDefaultInstance = v5.IsDefaultInstance;

			v6.PreferenceAutoInstallUpdates = v5.PreferenceAutoInstallUpdates || v6.PreferenceAutoInstallUpdates;
			// Null means unset: v6's value wins when it has one, otherwise v5's, so v5 true with
			// v6 null gives true.
			v6.SetPrivateField<AddonGameInstance, bool?>( "_preferenceQuickDeleteLibraries", MostRecentPreference(
				v5.GetPrivateField<bool?>( "_preferenceQuickDeleteLibraries" ),
				v6.GetPrivateField<bool?>( "_preferenceQuickDeleteLibraries" ),
				null,
				( a, b ) => a == b ) );
			v6.SetPrivateField<AddonGameInstance, bool?>( "_preferenceDeleteSavedVariables", MostRecentPreference(
				v5.GetPrivateField<bool?>( "_preferenceDeleteSavedVariables" ),
				v6.GetPrivateField<bool?>( "_preferenceDeleteSavedVariables" ),
				null,
				( a, b ) => a == b ) );
			v6.SetPrivateField<AddonGameInstance, bool?>( "_preferenceProcessFileCommands", MostRecentPreference(
				v5.GetPrivateField<bool?>( "_preferenceProcessFileCommands" ),
				v6.GetPrivateField<bool?>( "_preferenceProcessFileCommands" ),
				null,
				( a, b ) => a == b ) );
			v6.PreferenceShowAddOnInfo = v5.PreferenceShowAddOnInfo && v6.PreferenceShowAddOnInfo;
			v6.SetPrivateField<AddonGameInstance, bool>( "_preferenceAlternateFile", v5.PreferenceAlternateFile || v6.PreferenceAlternateFile );
			// Keeps the later of the two last-match-update times.
			v6.SetPrivateField<AddonGameInstance, DateTime>( "_lastPreviousMatchUpdate", MostRecent( v5.GetPrivateField<DateTime>( "_lastPreviousMatchUpdate" ), v6.GetPrivateField<DateTime>( "_lastPreviousMatchUpdate" ) ) );

			// Release counts as the unset value here, so v6 Release with any other v5 value yields
			// the v5 value.
			v6.SetPrivateField<AddonGameInstance, FileType>( "_preferenceReleaseType", MostRecentPreference( v5.PreferenceReleaseType, v6.PreferenceReleaseType, FileType.Release, ( a, b ) => a == b ) );

			// Both metrics are read from the private field and combined by MergeGameMetric.
			v6.Metrics = MergeGameMetric( v5.GetPrivateField<ClientModels.GameMetric>( "_metrics" ), v6.GetPrivateField<ClientModels.GameMetric>( "_metrics" ) );

			v6.SyncProfile = MergeAddonSyncProfile( v5.SyncProfile, v6.SyncProfile );

			v6.SetPrivateField<AddonGameInstance, AddonInstance[]>( "_installedAddons", MergeInstalledAddons( v5.GetPrivateField<AddonInstance[]>( "_installedAddons" ), v6.GetPrivateField<AddonInstance[]>( "_installedAddons" ) ) );
			// Runs after _installedAddons is replaced, so it works from the merged array.
			v6.ResetInstalledAddonsByID();

			v6.SetPrivateField<AddonGameInstance, ScanResult[]>( "_cachedScans", v6.GetPrivateField<ScanResult[]>( "_cachedScans" ) );

			v6.PreferenceUploadProfile = v5.PreferenceUploadProfile;
			v6.IsPTR = v5.IsPTR;
			v6.SortOrder = v5.SortOrder;

			return v6;
		}

		internal static ClientModels.GameMetric MergeGameMetric( ClientModels.GameMetric v5, ClientModels.GameMetric v6 )
		{
			if( v5 == null )
			{
				return v6;
			}
			else if( v6 == null )
			{
				return v5;
			}

			// Counters are summed, so TimesSelected of 3 and 4 gives 7; TabsUsed and ColumnCount
			// are taken from v5 instead.
			v6.TimesSelected += v5.TimesSelected;
			v6.InfoClickWebsite = v5.InfoClickWebsite + v6.InfoClickWebsite;
			v6.InfoClickChangeLog = v5.InfoClickChangeLog + v6.InfoClickChangeLog;
			v6.InfoClickDescription = v5.InfoClickDescription + v6.InfoClickDescription;
			v6.InfoClickDonate = v5.InfoClickDonate + v6.InfoClickDonate;
			v6.PlayButtonClick = v5.PlayButtonClick + v6.PlayButtonClick;
			v6.LocalSavesCount = v5.LocalSavesCount + v6.LocalSavesCount;
			v6.InstanceCount = v5.InstanceCount + v6.InstanceCount;
			v6.TabsUsed = v5.TabsUsed;
			v6.SnapshotCount = v5.SnapshotCount + v6.SnapshotCount;
			v6.ColumnCount = v5.ColumnCount;

			return v6;
		}

		#endregion

		#region Merge AddonSyncProfile

		/// <summary>
		/// Changes and returns v6, as the other merge methods do.
		/// </summary>
		internal static CSyncProfile MergeAddonSyncProfile( CSyncProfile v5, CSyncProfile v6 )
		{
			if( v5 == null )
			{
				return v6;
			}
			else if( v6 == null )
			{
				return v5;
			}

			v6.PreferenceEnabled = v5.PreferenceEnabled || v6.PreferenceEnabled;
			// Auto-sync is taken from v5 unconditionally, unlike the OR-combined flags around it.
			v6.PreferenceAutoSync = v5.PreferenceAutoSync;

			// Values are read from the private fields on both sides but written back through the
			// public setters.
			v6.PreferenceAutoDelete = v5.GetPrivateField<bool>( "_preferenceAutoDelete" ) || v6.GetPrivateField<bool>( "_preferenceAutoDelete" );
			v6.PreferenceBackupSavedVariables = v5.GetPrivateField<bool>( "_preferenceBackupSavedVariables" ) || v6.GetPrivateField<bool>( "_preferenceBackupSavedVariables" );

			v6.LastSyncDate = MostRecent( v5.LastSyncDate, v6.LastSyncDate );

			// The saved-variables profile is merged through MergeAddonSettingsProfile and stored
			// back in the private field.
			v6.SetPrivateField<CSyncProfile, AddOnSettingsProfile>( "_savedVariablesProfile", MergeAddonSettingsProfile( v5.GetPrivateField<AddOnSettingsProfile>( "_savedVariablesProfile" ), v6.GetPrivateField<AddOnSettingsProfile>( "_savedVariablesProfile" ) ) );

			return v6;
		}

		#endregion

		#region Merge AddOnSettingsProfile

		internal static AddOnSettingsProfile MergeAddonSettingsProfile( AddOnSettingsProfile v5, AddOnSettingsProfile v6 )
		{
			if( v5 == null )
			{
				return v6;
			}
			else if( v6 == null )
			{
				return v5;
			}

			v6.SetPrivateField<AddOnSettingsProfile, AddOnSettingsScan[]>( "_cachedScans", MergeAddOnSettingsScans( v5.GetPrivateField<AddOnSettingsScan[]>( "_cachedScans" ), v6.GetPrivateField<AddOnSettingsScan[]>( "_cachedScans" ) ) );

			return v6;
		}

		#endregion

		#region Merge AddOnSettingsScan Array

		internal static AddOnSettingsScan[] MergeAddOnSettingsScans( AddOnSettingsScan[] v5s, AddOnSettingsScan[] v6s )
		{
			return v6s;
		}

		#endregion

		#region Merge AddonInstance Array

		internal static AddonInstance[] MergeInstalledAddons( AddonInstance[] v5s, AddonInstance[] v6s )
		{
			// Add-ons are paired by AreInstalledAddonsEqual and matched pairs are combined by
			// MergeInstalledAddon.
			IEnumerable<AddonInstance> union = v5s.Union( v6s, AreInstalledAddonsEqual, MergeInstalledAddon );
			return null != union ? union.ToArray() : null;
		}

		private static bool AreInstalledAddonsEqual( AddonInstance v5, AddonInstance v6 )
		{
			// Add-ons match only on ParentAddonID.
			return v5.ParentAddonID == v6.ParentAddonID;
		}

		#endregion

		#region Merge AddonInstance

		internal static AddonInstance MergeInstalledAddon( AddonInstance v5, AddonInstance v6 )
		{
			if( v5 == null )
			{
				return v6;
			}
			else if( v6 == null )
			{
				return v5;
			}

			// Keeps the first install date and the latest update date across both sides.
			v6.DateInstalled = Earliest( v5.DateInstalled, v6.DateInstalled );
			v6.DateUpdated = MostRecent( v5.DateUpdated, v6.DateUpdated );

			// Ignored, modified, working-copy and fuzzy-match flags below are set when either side
			// had them.
			v6.SetPrivateField<AddonInstance, bool>( "_preferenceIsIgnored", v5.PreferenceIsIgnored || v6.PreferenceIsIgnored );
			v6.SetPrivateField<AddonInstance, bool?>( "_preferenceAutoInstallUpdates", MostRecentPreference( v5.GetPrivateField<bool?>( "_preferenceAutoInstallUpdates" ), v6.GetPrivateField<bool?>( "_preferenceAutoInstallUpdates" ), null, ( a, b ) => a == b ) );

			v6.SetPrivateField<AddonInstance, bool>( "_isModified", v5.IsModified || v6.IsModified );
			v6.SetPrivateField<AddonInstance, bool>( "_isWorkingCopy", v5.IsWorkingCopy || v6.IsWorkingCopy );
			v6.SetPrivateField<AddonInstance, bool>( "_isFuzzyMatch", v5.IsFuzzyMatch || v6.IsFuzzyMatch );

			v6.SetPrivateField<AddonInstance, FileType?>( "_preferenceReleaseType", MostRecentPreference( v5.GetPrivateField<FileType?>( "_preferenceReleaseType" ), v6.GetPrivateField<FileType?>( "_preferenceReleaseType" ), null, ( a, b ) => a == b ) );
			// When an installed file is present, the alternate-file flag follows that file;
			// otherwise v6's existing flag stays.
			if( null != v6.InstalledFile )
			{
				v6.SetPrivateField<AddonInstance, bool>( "_preferenceAlternateFile", v6.InstalledFile.IsAlternate );
			}

			// NotInstalled counts as unset, so v6's status wins unless it is NotInstalled, in
			// which case v5's status is kept.
			v6.SetPrivateField<AddonInstance, EAddOnStatus>( "_status", MostRecentPreference( v5.Status, v6.Status, EAddOnStatus.NotInstalled, ( a, b ) => a == b ) );

			return v6;
		}
		#endregion

		#region Compare helpers

		public static DateTime MostRecent( DateTime a, DateTime b )
		{
			// On equal times b is returned.
			return a > b ? a : b;
		}

		public static DateTime Earliest( DateTime a, DateTime b )
		{
			// On equal times b is returned.
			return a < b ? a : b;
		}

		public static T MostRecentPreference<T>( T v5, T v6, T defaultValue, Func<T, T, bool> areEqual )
		{
			// Returns v6 unless areEqual says it matches defaultValue, then v5 even if v5 is also
			// the default.
			if( !areEqual( v6, defaultValue ) )
			{
				return v6;
			}

			return v5;
		}

		#endregion
	}
}

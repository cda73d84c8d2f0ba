/*
 * Tracks the signed-in player and current character for one game by reading its install region and
 * watching its ticker log. Update is the entry point: on every call it tries once more to build a
 * client for the detected region, and it adds one log watcher per install folder. The watcher
 * hands new log lines to LogFileUpdated, which sets InGameName and characterName and raises
 * OnChanged. GetAvatarUrl and GetCharacterPage then use that client and those names, falling back
 * to the base result or null when any of them is missing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Runtime.CompilerServices;
using Dratavo.Common.IO;
using Dratavo.Logging;
using Dratavo.Radium.GameAPI;
using Dratavo.Radium.Overlay;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace Dratavo.Companion.Games
{
	[Export(typeof(IGameBehavior))]
	public class DiabloBehavior : GameBehaviorBase
	{
		static readonly LogCategory Log = new LogCategory("DiabloBehavior");

		/// <summary>
		/// Keyed by full install path, ignoring case, so repeated Update calls for the same folder
		/// never add a second watcher.
		/// </summary>
		private readonly Dictionary<string, LogFileWatcher> watchers;
		private DiabloClient diabloClient;

		private string characterName;

		public override int GameID
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return 414;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DiabloBehavior()
		{
			watchers = new Dictionary<string, LogFileWatcher>(StringComparer.OrdinalIgnoreCase);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Update(string installPath, string binPath)
		{
			try
			{
				// A missing region or a failed client leaves diabloClient null, so this is retried
				// on the next Update.
				CreateDiabloClient(installPath);
				string fullPath = Path.GetFullPath(installPath);
				if (!watchers.ContainsKey(fullPath))
					watchers.Add(fullPath, new LogFileWatcher(fullPath, "d3.ticker.log", LogFileUpdated, SearchOption.TopDirectoryOnly));
			}
			catch (Exception e)
			{
				Log.Error(e);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CreateDiabloClient(string installPath)
		{
			if (diabloClient != null)
				return;
			// A null region means neither source gave a value; no client is built and InGameRegion
			// stays unchanged.
			string region = DiabloBehavior.GetRegion(installPath);
			if (region == null)
				return;
			try
			{
				diabloClient = new DiabloClient(region);
				// Set only after the client is built, so InGameRegion is left alone when the
				// constructor throws.
				InGameRegion = region;
			}
			catch (Exception e)
			{
				Log.Error(e);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetRegion(string installPath)
		{
			try
			{
				// The registry value under the current user is tried first; a missing key or
				// value, or an error, falls through to the install folder's build info file.
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Blizzard Entertainment\\Diablo III"))
				{
					if (key != null)
					{
						string region = (string)key.GetValue("LocaleSNO");
						if (region != null)
							return region;
					}
				}
			}
			catch (Exception e)
			{
				Log.Warn(e, "Failed reading region from registry");
			}
			try
			{
				string configFile = Path.Combine(installPath, ".battle.net\\.build.info");
				if (File.Exists(configFile))
				{
					JObject info = JObject.Parse(FileEx.ReadAllText(configFile));
					// The build info file is read as JSON; a missing property makes this throw,
					// which is logged, and the method returns null.
					return info["Installer"]["preferredLocale"].ToString();
				}
			}
			catch (Exception e)
			{
				Log.Warn(e, "Failed reading region from obtained region");
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LogFileUpdated(string path, List<string> lines)
		{
			bool changed = false;
			foreach (string line in lines)
			{
				int battleTagIndex = line.LastIndexOf("Handling new player: ", StringComparison.InvariantCulture);
				if (battleTagIndex != -1)
				{
					// Takes the rest of the line after the last marker. For example, "... Handling
					// new player: Name#123 " gives "Name#123".
					string newBattleTag = line.Substring(battleTagIndex + "Handling new player: ".Length).Trim();
					if (newBattleTag != InGameName)
					{
						InGameName = newBattleTag;
						changed = true;
					}
				}

				int characterIndex = line.IndexOf("--- Starting DungeonSynchronize for actor [", StringComparison.InvariantCulture);
				if (characterIndex != -1)
				{
					int start = characterIndex + "--- Starting DungeonSynchronize for actor [".Length;
					int end = line.IndexOf("].", start, StringComparison.InvariantCulture);
					// Without the closing "]." the actor name can't be cut out, so the rest of
					// this line is skipped; the player name may already have been taken from it.
					if (end == -1)
						continue;
					// For "...for actor [Hero]." the text between the marker and "]." gives
					// "Hero". The value "Barbarian" is never taken as the character.
					string newCharacter = line.Substring(start, end - start).Trim();
					if (newCharacter != "Barbarian" && newCharacter != characterName)
					{
						characterName = newCharacter;
						changed = true;
					}
				}
			}
			// Raised at most once per batch of lines, and only when a name actually changed.
			if (changed)
				OnChanged();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetAvatarUrl(string preferredAvatarUrl)
		{
			// Computed first so that it can serve as the fallback on every early return and on
			// error.
			string baseResult = base.GetAvatarUrl(preferredAvatarUrl);
			if (diabloClient == null || InGameName == null || characterName == null)
				return baseResult;
			try
			{
				string result = diabloClient.GetAvatar(InGameName, characterName);
				if (result == null)
					return baseResult;
				return result;
			}
			catch (Exception e)
			{
				Log.Error(e);
			}
			return baseResult;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCharacterPage(string name, string region)
		{
			try
			{
				// The region argument is not used; the page comes only from the client built for
				// the detected region.
				if (diabloClient != null)
					return diabloClient.GetCharacterPage(name);
			}
			catch (Exception e)
			{
				Log.Error(e);
			}
			return null;
		}
	}
}

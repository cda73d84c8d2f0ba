using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using Dratavo.Common.Extensions;
using Dratavo.Common.IO;
using Dratavo.Friends.Enums;
using Dratavo.Logging;
using Dratavo.Radium.GameAPI;
using Dratavo.Radium.Overlay;
using Dratavo.Radium.Overlay.Hooking;
using Microsoft.Win32;

namespace Dratavo.Companion.Games
{
	/// <summary>Provides Wow data to the Companion application.</summary>
	[Export(typeof(IGameBehavior))]
	public class WoWBehavior : GameBehaviorBase
	{
		private static readonly LogCategory _log = new LogCategory("GameBehavior");

		// Time of the last update while the game was running; older character files are skipped.
		private DateTime _lastUpdateTime;

		// Cache the last install folder so we can enumerate characters after the game exits.
		private string _lastInstallFolder;

		// Characters collected until the game exits.
		private readonly List<GameIdentity> _characters;
		private WoWClient _wowClient;

		// Characters queried since the last update, to avoid excessive API usage
		private readonly Dictionary<string, CacheEntry> _charactersByApiPath;
		private struct CacheEntry
		{
			public JObject Profile;
			public DateTime FetchedUtc;
		}

		// The age limit for cached API results
		private static readonly TimeSpan _cacheMaxAge = TimeSpan.FromDays(1);

		public WoWBehavior()
		{
			_characters = new List<GameIdentity>();
			_charactersByApiPath = new Dictionary<string, CacheEntry>();
		}


		/// <inheritdoc />
		public override int GameID
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return 1; }
		}


		/// <inheritdoc />
		protected override void Update(string installPath, string binPath)
		{
			// Enumerate the characters of the previously seen install folder
			if (_lastInstallFolder != null)
			{
				EnumerateCharacters(_lastInstallFolder);
			}

			// Save the last install folder so we can handle things after the game exits
			_lastUpdateTime = DateTime.UtcNow;
			_lastInstallFolder = installPath;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EnumerateCharacters(string installFolder)
		{
			try
			{
				InitializeWowClient(installFolder);

				string addonPath = Path.Combine(installFolder, StringResources.Decoder.GetString(1624), StringResources.Decoder.GetString(1634));
				if (!Directory.Exists(addonPath))
				{
					return;
				}
				var cacheFiles = Directory.GetFiles(addonPath, StringResources.Decoder.GetString(1652), SearchOption.AllDirectories);
				UpdateCharactersFromFiles(installFolder, false, cacheFiles);
			}
			catch (Exception ex)
			{
				_log.Error(ex);
			}
		}


		/// <inheritdoc />
		public override void ProcessExited(ProcessEventArgs e)
		{
			base.ProcessExited(e);

			if (_lastInstallFolder != null)
			{
				EnumerateCharacters(_lastInstallFolder);
				_lastUpdateTime = new DateTime();
				_lastInstallFolder = null;
			}

			AddIdentities(_characters);
			_characters.Clear();
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeWowClient(string installFolder)
		{
			// Only initialized this once
			if (_wowClient != null)
				return;

			string uuid = ReadClientUuid(installFolder);
			if (uuid == null)
			{
				return;
			}

			try
			{
				_wowClient = new WoWClient(uuid);
			}
			catch (Exception ex)
			{
				_log.Error(ex);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string ReadClientUuid(string installFolder)
		{
			try
			{
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(StringResources.Decoder.GetString(1674)))
				{
					if (key != null)
					{
						string uuid = (string)key.GetValue(StringResources.Decoder.GetString(150));
						if (uuid != null)
							return uuid.ToUpperInvariant();
					}
				}
			}
			catch (Exception ex)
			{
				_log.Warn(ex, StringResources.Decoder.GetString(166));
			}

			// If there's no registry entry, fall back to the client's settings file
			try
			{
				var path = Path.Combine(installFolder,
					StringResources.Decoder.GetString(246));
				if (File.Exists(path))
				{
					// This is a json file so use a JSON parser
					return JObject.Parse(FileEx.ReadAllText(path))[StringResources.Decoder.GetString(268)][StringResources.Decoder.GetString(284)].ToString().ToUpperInvariant();
				}
			}
			catch (Exception ex)
			{
				_log.Warn(ex, StringResources.Decoder.GetString(300));
			}

			return null;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void FileChanged(object sender, FileSystemEventArgs e)
		{
			// Lots of files get cached frequently, we only update for the character cache file
			var info = new FileInfo(e.FullPath);
			if (!info.Name.Equals(StringResources.Decoder.GetString(1652), StringComparison.OrdinalIgnoreCase))
			{
				return;
			}

			// Find the WoW folder
			var gameFolder = info.Directory.GetParentOf(StringResources.Decoder.GetString(1624));
			if (gameFolder == null)
			{
				return;
			}

			UpdateCharactersFromFiles(gameFolder.FullName, true, e.FullPath);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateCharactersFromFiles(string installFolder, bool running,
			params string[] cacheFiles)
		{
			if (installFolder == null || !ContainsWowClientFile(installFolder))
			{
				return;
			}

			string uuid = ReadClientUuid(installFolder);

			// Keep track of the latest character name and realm
			string latestName = null, latestRealm = null;
			DateTime latest = default(DateTime);
			Uri installUri = new Uri(installFolder.PathWithDirectorySeparator());
			foreach (string cacheFile in cacheFiles)
			{
				Uri itemUri = new Uri(cacheFile);
				string relative = installUri.MakeRelativeUri(itemUri).OriginalString;
				if (relative.StartsWith(StringResources.Decoder.GetString(1800), StringComparison.OrdinalIgnoreCase))
				{
					string[] split = relative.Split(new[] { '/' });
					if (split.Length == 6)
					{
						// The path is escaped for uris, so reverse that
						string region = Uri.UnescapeDataString(split[2]);
						string realm = Uri.UnescapeDataString(split[3]);
						string name = Uri.UnescapeDataString(split[4]);

						DateTime lastWrite = File.GetLastWriteTimeUtc(cacheFile);
						if (lastWrite >= latest)
						{
							latestName = name;
							latestRealm = realm;
							latest = lastWrite;
						}

						string thumbnail = null;
						string description = null;
						int faction = -1;

						// While the game is running use the current time, otherwise the file's write time
						var dateTime = running ? DateTime.UtcNow :
							lastWrite;

						if (dateTime >= _lastUpdateTime)
						{
							// Character is fresh, see if we can make an API call to the game client
							JObject apiData;
							if (_wowClient != null && (apiData = QueryAPI(realm, name, dateTime)) != null)
							{
								thumbnail = _wowClient.GetThumbnail(apiData);
								string desc = _wowClient.GetDescription(apiData);
								string guild = _wowClient.GetGuildName(apiData);
								description = guild != null ? $"{desc} — {guild}" : desc;
								faction = apiData.Value<int>(StringResources.Decoder.GetString(1850));
							}

							_characters.Add(new GameIdentity(name, name, GameID, default(FriendPlatform), uuid, realm, region, thumbnail, description, running, dateTime)
							                {
								                Faction = faction
							                });
						}
					}
				}
			}

			Change(latestName, latestRealm);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private JObject QueryAPI(string realm, string name, DateTime cacheTime)
		{
			var characterUri = _wowClient.GetCharacterUri(realm, name);

			CacheEntry cachedResult;
			if (_charactersByApiPath.TryGetValue(characterUri, out cachedResult) &&
				// Use the cached profile if the file is not newer than it, or it is less than a day old
				(cacheTime <= cachedResult.FetchedUtc || DateTime.UtcNow - cachedResult.FetchedUtc <= _cacheMaxAge))
			{
				_log.Debug("Returning cached result for " + characterUri);
				return cachedResult.Profile;
			}

			// The character file is older than the last update
			if (cacheTime < _lastUpdateTime)
			{
				_log.Debug("Not requesting outdated character " + characterUri);
				return null;
			}

			var profile = _wowClient.GetCharacterProfile(characterUri, "guild");
			_charactersByApiPath[characterUri] = new CacheEntry { Profile = profile, FetchedUtc = DateTime.UtcNow };
			return profile;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool ContainsWowClientFile(string folder)
		{
			return File.Exists(Path.Combine(folder, StringResources.Decoder.GetString(1990))) ||
				File.Exists(Path.Combine(folder, StringResources.Decoder.GetString(2008)));
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCharacterPage(string name, string region)
		{
			try
			{
				if (_wowClient != null)
				{
					return _wowClient.GetCharacterPage(name, region);
				}
			}
			catch (Exception ex)
			{
				_log.Error(ex);
			}

			return null;
		}
	}
}

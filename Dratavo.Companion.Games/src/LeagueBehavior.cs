/*
 * Finds the game client folder and turns its per-user log files into game identities with a region
 * and a profile URL. Update picks a client folder (the one given, the last one remembered, or one
 * searched for under the install path) and passes it to UpdateUserIdentities. FileChanged does the
 * same for a single changed log file. UpdateUserIdentities reads the region from the client config
 * and treats each recent log file name as a user name. It adds an identity for each one and calls
 * Change with the user it judges to be logged in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Dratavo.Common;
using Dratavo.Common.Extensions;
using Dratavo.Friends.Enums;
using Dratavo.Logging;
using Dratavo.Radium.Networking;
using Dratavo.Radium.Overlay;

namespace Dratavo.Companion.Games
{
	[Export(typeof(IGameBehavior))]
	public class LeagueBehavior : GameBehaviorBase
	{
		/// <summary>
		/// The last binPath seen to contain the client executable. It is used when a later Update
		/// gets a path without one.
		/// </summary>
		private string leaguePath;

		public override int GameID
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return 341;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public LeagueBehavior()
		{
			// Defaults that stay in place until a region is read from the client config.
			InGameRegion = "NORTH_AMERICA";
			CharacterProfileButtonText = "v2/profile";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Update(string installPath, string binPath)
		{
			try
			{
				if (HasLoLClient(binPath))
					leaguePath = binPath;
				else
				{
					// binPath is replaced by the remembered folder and, failing that, by a search
					// under the install path. It may end up null, which UpdateUserIdentities
					// ignores.
					binPath = leaguePath;
					if (!HasLoLClient(binPath))
					{
						binPath = GetLoLSdkPath(installPath);
						if (binPath == null)
							Logger.Warn("Could not find where game \"{0}\" is installed so client information may not be logged", installPath);
					}
				}
				UpdateUserIdentities(binPath);
			}
			catch (Exception e)
			{
				Logger.Error(e);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool HasLoLClient(string path)
		{
			return path != null && File.Exists(Path.Combine(path, "LolClient.exe"));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetLoLSdkPath(string installPath)
		{
			DirectoryInfo sdkDirectory = new DirectoryInfo(Path.Combine(installPath, "Game\\League of Legends.app\\Contents\\LoL\\RADS\\solutions\\lol_game_client_sln\\releases"));
			FileInfo executable;
			if (sdkDirectory.Exists)
			{
				// Release folders are tried newest first: by parsed version, then by creation
				// time. Names that don't parse give a null version, which sorts last in descending
				// order. The first folder that holds the executable wins.
				executable =
					(from d in sdkDirectory.EnumerateDirectories()
					 orderby ParseVersion(d) descending, d.CreationTimeUtc descending
					 select new FileInfo(Path.Combine(d.FullName, "deploy\\LolClient.exe")) into f
					 where f.Exists
					 select f).FirstOrDefault();
			}
			else
			{
				// Without a releases folder, only the executable directly under Game is checked.
				executable = new FileInfo(Path.Combine(installPath, "Game\\LolClient.exe"));
				if (!executable.Exists)
					executable = null;
			}

			if (executable == null)
				return null;
			else
				return executable.DirectoryName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Version ParseVersion(DirectoryInfo directory)
		{
			Version version;
			Version.TryParse(directory.Name, out version);
			return version;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCharacterPage(string name, string region)
		{
			if (name == null || region == null)
				return null;
	        try
	        {
		        return String.Format("https://lab.leagueoflegends.com/{0}/{1}", Uri.EscapeDataString(region), Uri.EscapeDataString(name));
	        }
	        catch (Exception ex)
	        {
		        Logger.Error(ex, null);
	        }
	        return null;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void FileChanged(object sender, FileSystemEventArgs e)
		{
			FileInfo file = new FileInfo(e.FullPath);
			if (!MatchLogFile(file))
				return;
			// Only .log files inside a folder named "logs" whose parent holds the client
			// executable are acted on; that parent is taken as the client folder.
			if (file.Directory == null || !file.Directory.Name.Equals("logs", StringComparison.OrdinalIgnoreCase))
				return;
			DirectoryInfo parent = file.Directory.Parent;
			if (parent == null || !File.Exists(Path.Combine(parent.FullName, "LolClient.exe")))
				return;
			UpdateUserIdentities(parent.FullName, e.FullPath, true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateUserIdentities(string leagueClientPath, string changedLogFilePath = null, bool clearIdentities = false)
		{
			if (leagueClientPath == null)
				return;
			// Only the write time of this file is used. It is the cutoff below which log files are
			// not counted as recent.
			string regionFile = Path.Combine(leagueClientPath, "lol.launcher.lastMod.properties");
			if (!File.Exists(regionFile))
			{
				Logger.Warn("Could not find login region file mentioned, the user's account region will not be determined.", null);
				return;
			}
			var lastRegionChange = File.GetLastWriteTimeUtc(regionFile);
			string userFile = Path.Combine(leagueClientPath, "RCS Data\\lol.cfg");
			if (!File.Exists(userFile))
			{
				Logger.Warn("Could not find config file to determine the last logged in region or user's account region", null);
				return;
			}
			string region = GetLastLoginRegion(userFile);
			DirectoryInfo logDirectory = new DirectoryInfo(Path.Combine(leagueClientPath, "logs"));
			// Recent logs are sorted newest first, so index 0 is the most recently written user.
			FileInfo[] recentLogFiles = logDirectory.Exists
				? logDirectory.GetFiles().Where(f => MatchLogFile(f)).Where(f => f.LastWriteTimeUtc >= lastRegionChange).OrderByDescending(f => f.LastWriteTimeUtc).ToArray()
				: new FileInfo[0];

			foreach (FileInfo recentLogFile in recentLogFiles)
			{
				string username = ParseLogFileName(recentLogFile.FullName);
				// Each recent user is added with its file's write time as the last-seen time.
				AddIdentity(new GameIdentity(username, username, GameID, FriendPlatform.Native, region, null, null, BuildProfileUrl(region, username), null, null, recentLogFile.LastWriteTimeUtc));
			}

			// A changed log file names the active user directly, and that user is added again,
			// flagged and stamped with the current time. Otherwise the newest recent log is used
			// without being added again.
			string loggedInAs = ParseLogFileName(changedLogFilePath);
			if (loggedInAs == null)
			{
				if (recentLogFiles.Length != 0)
					loggedInAs = ParseLogFileName(recentLogFiles[0].FullName);
				else
					Logger.Warn("User logged into the Riot Client but is not in the user's account region.");
			}
			else
				AddIdentity(new GameIdentity(loggedInAs, loggedInAs, GameID, FriendPlatform.Native, region, null, null, BuildProfileUrl(region, loggedInAs), null, true, DateTime.UtcNow));
			// Called even when no user was found, in which case loggedInAs is null.
			Change(loggedInAs, region);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string ParseLogFileName(string file)
		{
			if (file == null)
				return null;
			try
			{
				FileInfo info = new FileInfo(file);
				if (MatchLogFile(info))
					return Uri.UnescapeDataString(Path.GetFileNameWithoutExtension(info.Name));
			}
			catch (Exception e)
			{
				Logger.Error(e);
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetLastLoginRegion(string userFile)
		{
			try
			{
				// The first line starting with "region=" (any case) gives the value, uppercased.
				// For example, "Region=euw" gives "EUW".
				string region = File.ReadAllLines(userFile).Where(l => l.ToLowerInvariant().StartsWith("region=")).Select(l => l.Remove(0, "region=".Length).ToUpperInvariant()).FirstOrDefault();
				switch (region)
				{
					case "LAS":
						return "LAS";
					case "NA":
					// A missing region line is treated like "NA". It maps to "GARENA" when
					// IsGarena matches the config path and to "NORTH_AMERICA" otherwise.
					case null:
						return IsGarena(userFile) ? "GARENA" : "NORTH_AMERICA";
					default:
						return region;
				}
			}
			catch (Exception e)
			{
				Logger.Error(e);
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool MatchLogFile(FileInfo file)
		{
			// Any .log file counts except error and input logs, matched by name prefix ignoring
			// case.
			return file.Extension.Equals(".log", StringComparison.OrdinalIgnoreCase) && !file.Name.StartsWith("error_log", StringComparison.OrdinalIgnoreCase) && !file.Name.StartsWith("input_log", StringComparison.OrdinalIgnoreCase);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetAccountAvatarUrl(string preferredAvatarUrl)
		{
			if (InGameRegion == null || InGameName == null)
				return base.GetAvatarUrl(preferredAvatarUrl);
			return base.GetAvatarUrl(preferredAvatarUrl);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string BuildProfileUrl(string region, string name)
		{
			if (region == null)
				return null;
			// The region is lowercased and both parts are escaped as path segments. For example,
			// region "EUW" and name "A B" become "euw" and "A%20B". The result is dropped if
			// HttpHelper rejects it.
			region = Uri.EscapeDataString(region.ToLowerInvariant());
			name = Uri.EscapeDataString(name);
			string result = String.Format("https://www.leagueoflegends.com/en/profile/{0}/{1}", region, name);
			if (!HttpHelper.IsValidUrl(result))
				return null;
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsGarena(string fileName = null)
		{
			// With no path given, the current process's main module file is checked instead. The
			// result is true when GetParentOf finds a "Games" directory for the path.
			if (String.IsNullOrEmpty(fileName))
			{
				using (ProcessEx process = ProcessEx.GetCurrentProcess())
				{
					fileName = process.MainModuleFileName;
				}
			}
			return new DirectoryInfo(fileName).GetParentOf("Games") != null;
		}
	}
}

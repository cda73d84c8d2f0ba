/*
 * Holds one in-game identity as a snapshot that the constructor fills once; Faction is the only
 * property that can be changed afterwards.
 */
using System;
using Dratavo.Friends.Enums;

namespace Dratavo.Radium.Overlay
{
	/// <summary>One in-game identity of the user (an account or character) that a game behaviour found.</summary>
	public class GameIdentity
	{
		public GameIdentity(string name, string displayName, int gameId, FriendPlatform platform, string account, string realm, string region, string avatarUrl, string description, bool? isPlaying, DateTime lastSeenUtc)
		{
			Name = name;
			DisplayName = displayName;
			GameID = gameId;
			Platform = platform;
			Account = account;
			Realm = realm;
			Region = region;
			AvatarUrl = avatarUrl;
			Description = description;
			IsPlaying = isPlaying;
			LastSeenUtc = lastSeenUtc;
		}

		public string Name { get; private set; }
		public string DisplayName { get; private set; }
		public int GameID { get; private set; }
		public FriendPlatform Platform { get; private set; }
		public string Account { get; private set; }
		public string Realm { get; private set; }
		public string Region { get; private set; }
		public string AvatarUrl { get; private set; }
		public string Description { get; private set; }
		public bool? IsPlaying { get; private set; }
		/// <summary>
		/// Stored as given: the constructor neither converts nor checks the DateTime's Kind.
		/// </summary>
		public DateTime LastSeenUtc { get; private set; }
		/// <summary>
		/// Not a constructor argument, so it stays 0 until set, and unlike the other properties it
		/// has a public setter.
		/// </summary>
		public int Faction { get; set; }
	}
}

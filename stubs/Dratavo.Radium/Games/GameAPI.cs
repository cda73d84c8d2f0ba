/* Stand-in of the client program's game web-API clients (Dratavo.exe): they make no web call; what needs the game's web service gives null (the behaviours then fall back), the rest works on the data handed in. */
using System;
using Newtonsoft.Json.Linq;

namespace Dratavo.Radium.GameAPI
{
	public class DiabloClient
	{
		public DiabloClient(string region)
		{
		}

		public string GetAvatar(string battleTag, string character)
		{
			return null;
		}

		public string GetCharacterPage(string name)
		{
			return null;
		}
	}

	public class WoWClient
	{
		public WoWClient(string accountId)
		{
		}

		/// <summary>The API path of a character.</summary>
		public string GetCharacterUri(string realm, string name)
		{
			return "character/" + Uri.EscapeDataString(realm) + "/" + Uri.EscapeDataString(name);
		}

		public JObject GetCharacterProfile(string characterUri, string fields)
		{
			return null;
		}

		public string GetThumbnail(JObject profile)
		{
			return (string)profile["thumbnail"];
		}

		public string GetDescription(JObject profile)
		{
			return (string)profile["level"] + " " + (string)profile["class"];
		}

		public string GetGuildName(JObject profile)
		{
			return (string)profile["guild"]?["name"];
		}

		public string GetCharacterPage(string name, string region)
		{
			return null;
		}
	}
}

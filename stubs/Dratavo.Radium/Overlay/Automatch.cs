/*
 * Stand-in of the client program's auto-match (Dratavo.exe): players of one game match (same hash) share a voice
 * session; the overlay is asked whether to join or create it, and the answer joins the session.
 */
using System.Collections.Generic;
using Dratavo.Radium.Voice;
using NorsaRex;

namespace Dratavo.Radium.Overlay
{
	public class Automatch
	{
		static readonly Dictionary<long, Automatch> all = new Dictionary<long, Automatch>();

		Automatch(long hash)
		{
			Hash = hash;
		}

		public long Hash { get; private set; }
		public int GameID { get; private set; }
		public int PlayerCount { get; set; }
		public string Name { get; set; }
		public string Avatar { get; set; }
		public bool IsCancelled { get; private set; }

		/// <summary>The auto-match of the hash, made on first use; a game ID of 0 keeps the one it has.</summary>
		public static Automatch Lookup(long hash, int gameID)
		{
			Automatch automatch;
			lock (all)
			{
				if (!all.TryGetValue(hash, out automatch))
					all[hash] = automatch = new Automatch(hash);
				if (gameID != 0)
					automatch.GameID = gameID;
			}
			return automatch;
		}

		/// <summary>In a lobby, an auto-match not cancelled and not yet joined is offered to the overlay (sessionID, 0: all).</summary>
		public void Process(GameStates gameState, int sessionID)
		{
			if (IsCancelled || gameState != GameStates.PlayLobby || VoiceManager.Instance.AutoMatchSessionID == Hash)
				return;
			var data = new AutoMatchData { SessionID = Hash.ToString(), PlayerCount = PlayerCount, IsAutomatched = true };
			OverlayManager.Instance.TriggerEvent("AutoMatchFound", data, GameID, sessionID);
		}

		public bool Join(bool automatic)
		{
			return VoiceManager.Instance.JoinAutoMatch(Hash, GameID, Name, Avatar);
		}

		public bool Create()
		{
			return VoiceManager.Instance.JoinAutoMatch(Hash, GameID, Name, Avatar);
		}

		public void Cancel()
		{
			IsCancelled = true;
		}
	}
}

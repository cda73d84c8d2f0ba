/* Stand-in of the client program's game commands (Dratavo.exe): what a game's add-on tells the program, queued until someone listens. */
using System;
using System.Collections.Generic;
using Dratavo.Radium.Overlay.Networking;

namespace Dratavo.Radium.Overlay.GameCommands
{
	public class PlayerData
	{
		public string DisplayName { get; set; }

		public string AvatarURL { get; set; }
	}

	public class AutomatchData
	{
		public string SessionID { get; set; }

		public int PlayerCount { get; set; }
	}

	public class GameCommand
	{
		public PlayerData Player { get; set; }

		public string[] DisplayOrder { get; set; }

		public GameStates GameState { get; set; }

		public AutomatchData Automatch { get; set; }

		public bool ShouldDisconnect { get; set; }

		public RectData GroupFrame { get; set; }
	}

	public class GameCommandEventArgs<T> : EventArgs
	{
		static readonly Queue<GameCommandEventArgs<T>> queue = new Queue<GameCommandEventArgs<T>>();

		public GameCommandEventArgs(int gameID, string path, T command)
		{
			GameID = gameID;
			Path = path;
			Command = command;
		}

		public int GameID { get; private set; }

		public string Path { get; private set; }

		public T Command { get; private set; }

		public static event EventHandler<GameCommandEventArgs<T>> Received;

		/// <summary>Hands the command to the listeners, or keeps it until ProcessQueue when there are none yet.</summary>
		public static void Raise(GameCommandEventArgs<T> e)
		{
			var received = Received;
			if (received == null)
			{
				lock (queue)
					queue.Enqueue(e);
				return;
			}
			received(null, e);
		}

		public static void ProcessQueue()
		{
			while (true)
			{
				GameCommandEventArgs<T> e;
				lock (queue)
				{
					if (queue.Count == 0)
						return;
					e = queue.Dequeue();
				}
				Raise(e);
			}
		}
	}
}

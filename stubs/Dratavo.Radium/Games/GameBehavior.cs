/* Stand-in of the client program's game behaviour contract (Dratavo.exe): what a game's behaviour (an MEF export) offers the program and the shared part of every behaviour. */
using System;
using System.Collections.Generic;
using System.IO;
using Dratavo.Radium.Overlay.GameCommands;
using Dratavo.Radium.Overlay.Hooking;

namespace Dratavo.Radium.Overlay
{
	public interface IGameBehavior
	{
		int GameID { get; }

		string InGameName { get; }

		string InGameRegion { get; }

		IList<GameIdentity> Identities { get; }

		event EventHandler Changed;

		/// <summary>The game's process is running (called when it starts and then now and then).</summary>
		void Update(ProcessEventArgs e);

		/// <summary>A file changed in the game's install folder.</summary>
		void OnFileChanged(object sender, FileSystemEventArgs e);

		void ProcessExited(ProcessEventArgs e);

		void SetPlayer(PlayerData player);

		string GetAvatarUrl(string preferredAvatarUrl);

		string GetAccountAvatarUrl(string preferredAvatarUrl);

		string GetCharacterPage(string name, string region);
	}

	public abstract class GameBehaviorBase : IGameBehavior
	{
		private readonly List<GameIdentity> identities = new List<GameIdentity>();

		public abstract int GameID { get; }

		public string InGameName { get; set; }

		public string InGameRegion { get; set; }

		public string CharacterProfileButtonText { get; set; }

		public IList<GameIdentity> Identities
		{
			get { lock (identities) return identities.ToArray(); }
		}

		public event EventHandler Changed;

		public void Update(ProcessEventArgs e)
		{
			Update(e.InstallPath, e.FileName == null ? null : Path.GetDirectoryName(e.FileName));
		}

		protected abstract void Update(string installPath, string binPath);

		public void OnFileChanged(object sender, FileSystemEventArgs e)
		{
			FileChanged(sender, e);
		}

		protected virtual void FileChanged(object sender, FileSystemEventArgs e)
		{
		}

		public virtual void ProcessExited(ProcessEventArgs e)
		{
		}

		public void SetPlayer(PlayerData player)
		{
			Change(player.DisplayName, InGameRegion);
		}

		protected void OnChanged()
		{
			EventHandler changed = Changed;
			if (changed != null)
				changed(this, EventArgs.Empty);
		}

		/// <summary>Adds the identity, in place of an earlier one of the same name.</summary>
		protected void AddIdentity(GameIdentity identity)
		{
			lock (identities)
			{
				identities.RemoveAll(i => i.Name == identity.Name);
				identities.Add(identity);
			}
		}

		protected void AddIdentities(IEnumerable<GameIdentity> list)
		{
			foreach (GameIdentity identity in list)
				AddIdentity(identity);
		}

		/// <summary>Sets the in-game name and region, telling the listeners when they differ from before.</summary>
		protected void Change(string name, string region)
		{
			if (name == InGameName && region == InGameRegion)
				return;
			InGameName = name;
			InGameRegion = region;
			OnChanged();
		}

		public virtual string GetAvatarUrl(string preferredAvatarUrl)
		{
			return preferredAvatarUrl;
		}

		public virtual string GetAccountAvatarUrl(string preferredAvatarUrl)
		{
			return preferredAvatarUrl;
		}

		public virtual string GetCharacterPage(string name, string region)
		{
			return null;
		}
	}
}

/*
 * Stand-in of the client program's voice manager (Dratavo.exe): drives the project's own VoiceClient (013) for
 * joining, muting and leaving a voice session, keeps the session's state and users in memory and raises
 * events when they change.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Dratavo.Common;
using Dratavo.Common.Base;
using Dratavo.Logging;
using Dratavo.Radium.Collections;
using Dratavo.Radium.Utilities;
using NorsaRex.Client;
using NorsaRex.Contracts;

namespace Dratavo.Radium.Voice
{
	public enum VoiceManagerState
	{
		Idle,
		Joining,
		InChannel,
		HandlingApplicationEvent
	}

	public enum VoiceManagerStatus
	{
		Joining,
		Joined,
		Failed
	}

	public enum VoiceSessionType
	{
		None,
		Call,
		AutoMatch
	}

	public class VoiceStatusEventArgs : EventArgs
	{
		public VoiceStatusEventArgs(VoiceManagerStatus status)
		{
			Status = status;
		}

		public VoiceManagerStatus Status { get; private set; }
	}

	public class UserDisconnectedEventArgs : EventArgs
	{
		public UserDisconnectedEventArgs(int userID)
		{
			UserID = userID;
		}

		public int UserID { get; private set; }
	}

	public class VoiceUser : INotifyPropertyChanged
	{
		bool isMuted, isTalking;
		double volume = 1.0;

		public int ID { get; set; }
		public string DisplayName { get; set; }
		public string AvatarUrl { get; set; }
		public string InGameName { get; set; }
		public string InGameRegion { get; set; }

		public bool IsMuted { get { return isMuted; } set { isMuted = value; Changed("IsMuted"); } }
		public bool IsTalking { get { return isTalking; } set { if (isTalking != value) { isTalking = value; Changed("IsTalking"); } } }
		public double Volume { get { return volume; } set { volume = value; Changed("Volume"); } }

		public event PropertyChangedEventHandler PropertyChanged;

		void Changed(string name) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name)); }

		internal static VoiceUser From(VoiceSessionMember member)
		{
			return new VoiceUser { ID = member.ID, DisplayName = member.DisplayName, AvatarUrl = member.AvatarUrl, InGameName = member.InGameName, InGameRegion = member.InGameRegion };
		}
	}

	public class VoiceManager : INotifyPropertyChanged, IDisposable
	{
		public static readonly VoiceManager Instance = new VoiceManager();

		readonly System.Collections.Concurrent.ConcurrentDictionary<int, DateTime> lastVoice = new System.Collections.Concurrent.ConcurrentDictionary<int, DateTime>();
		string inviteUrl;
		bool playbackMuted;

		VoiceManager()
		{
			Users.CollectionChanged += OnUsersChanged;
		}

		public VoiceClient Client { get; private set; }
		public bool IsConnected { get { return Client != null && Client.ConnectionState == ConnectionState.Connected; } }
		public VoiceManagerState State { get; private set; }
		public ObservableList<VoiceUser> Users { get; } = new ObservableList<VoiceUser>();
		public VoiceUser CurrentUser { get; private set; }
		public int GameID { get; private set; }
		public VoiceSessionType SessionType { get; private set; }
		public long AutoMatchSessionID { get; private set; }
		public bool LastDisconnectWasUnexpected { get; private set; }
		public string InviteCode { get; private set; }
		public string InviteUrl { get { return inviteUrl; } }
		public bool PlaybackMuted { get { return playbackMuted; } set { playbackMuted = value; Changed("PlaybackMuted"); } }

		/// <summary>Where a session without an address of its own (an auto-match) is joined.</summary>
		public int[] ServerPorts { get; set; }
		public System.Net.IPAddress ServerAddress { get; set; }

		public event PropertyChangedEventHandler PropertyChanged;
		public event EventHandler Connected;
		public event EventHandler<CEventArgs<VoiceManagerState>> Disconnected;
		public event EventHandler<VoiceStatusEventArgs> JoinSessionStatusUpdate;
		public event EventHandler OnMuteSpeaker;
		public event EventHandler<CEventArgs<VoiceUser, bool>> OnMuteUser;
		public event EventHandler<UserDisconnectedEventArgs> UserDisconnected;
		public event EventHandler<CEventArgs<bool>> OnUserThreshold;

		public void Initialize()
		{
			State = VoiceManagerState.Idle;
		}

		/// <summary>Joins the session on the first port that answers; false when none accepts the join.</summary>
		public bool Join(int[] ports, VoiceConnectionInfo info, VoiceSessionType type, int gameID = 0, long autoMatchSessionID = 0)
		{
			Leave(VoiceManagerState.Idle);
			State = VoiceManagerState.Joining;
			JoinSessionStatusUpdate?.Invoke(this, new VoiceStatusEventArgs(VoiceManagerStatus.Joining));
			JoinSessionResponse response;
			var client = VoiceClient.Connect(ports, info, false, typeof(VoiceManager).Assembly.GetName().Version.ToString(), out response);
			if (client == null || response.Status != JoinSessionStatus.Success)
			{
				if (client != null)
					client.Dispose();
				State = VoiceManagerState.Idle;
				JoinSessionStatusUpdate?.Invoke(this, new VoiceStatusEventArgs(VoiceManagerStatus.Failed));
				return false;
			}
			client.UserJoined += (s, e) => AddUser(e.Value.User);
			client.UserLeft += (s, e) => RemoveUser(e.Value.UserID);
			client.UserDisconnected += (s, e) => { RemoveUser(e.Value.AffectedUserID); UserDisconnected?.Invoke(this, new UserDisconnectedEventArgs(e.Value.AffectedUserID)); };
			client.UserUpdated += (s, e) => OnUserUpdated(e.Value);
			client.UserStartTransmission += (s, e) => SetTalking(e.Value.ClientID, true);
			client.UserEndTransmission += (s, e) => SetTalking(e.Value.ClientID, false);
			client.VoiceTransmission += (s, e) => { lastVoice[e.Value.SenderID] = DateTime.UtcNow; SetTalking(e.Value.SenderID, true); };
			client.DisconnectedSession += (s, e) => Hangup(true);
			lock (Users)
			{
				foreach (var member in response.Users ?? new VoiceSessionMember[0])
					Users.Add(VoiceUser.From(member));
				CurrentUser = Users.Find(u => u.ID == response.ClientID);
				if (CurrentUser == null)
					Users.Add(CurrentUser = new VoiceUser { ID = response.ClientID, DisplayName = info.DisplayName, AvatarUrl = info.AvatarUrl, InGameName = info.InGameName, InGameRegion = info.InGameRegion });
			}
			Client = client;
			SessionType = type;
			GameID = gameID;
			AutoMatchSessionID = autoMatchSessionID;
			LastDisconnectWasUnexpected = false;
			State = VoiceManagerState.InChannel;
			JoinSessionStatusUpdate?.Invoke(this, new VoiceStatusEventArgs(VoiceManagerStatus.Joined));
			Connected?.Invoke(this, EventArgs.Empty);
			return true;
		}

		/// <summary>Joins the auto-match's session (named by its hash) on the configured server.</summary>
		public bool JoinAutoMatch(long hash, int gameID, string displayName, string avatarUrl)
		{
			var info = new VoiceConnectionInfo { IPAddress = ServerAddress, InstanceID = hash.ToString(), DisplayName = displayName, AvatarUrl = avatarUrl };
			return ServerAddress != null && Join(ServerPorts, info, VoiceSessionType.AutoMatch, gameID, hash);
		}

		public bool IsAutoMatchForGame(int gameID)
		{
			return SessionType == VoiceSessionType.AutoMatch && GameID == gameID;
		}

		public void Leave(VoiceManagerState state)
		{
			var client = Client;
			if (client == null)
				return;
			Client = null;
			try
			{
				client.LeaveSession();
			}
			catch (Exception ex)
			{
				Logger.Warn(ex, "LeaveSession failed");
			}
			client.Dispose();
			lock (Users)
				Users.Clear();
			CurrentUser = null;
			SessionType = VoiceSessionType.None;
			GameID = 0;
			AutoMatchSessionID = 0;
			State = state;
			Disconnected?.Invoke(this, new CEventArgs<VoiceManagerState>(state));
		}

		public void Hangup(bool unexpected)
		{
			LastDisconnectWasUnexpected = unexpected;
			Leave(VoiceManagerState.Idle);
		}

		public void SetInviteUrl(string url, string code)
		{
			inviteUrl = url;
			InviteCode = code;
			Changed("InviteUrl");
		}

		public string GetUrlFromClipboard()
		{
			var text = ClipboardUtility.Text;
			return text != null && Uri.IsWellFormedUriString(text, UriKind.Absolute) ? text : null;
		}

		/// <summary>The push-to-talk key named by name went down (true) or up: the own user talks while it is down and not muted.</summary>
		public void HandleVoiceEvent(string name, bool pressed)
		{
			var user = CurrentUser;
			if (!IsConnected || user == null)
				return;
			var talking = pressed && !user.IsMuted;
			if (talking == user.IsTalking)
				return;
			if (talking)
				Client.StartTransmit();
			else
				Client.EndTransmit();
			user.IsTalking = talking;
		}

		/// <summary>The mute key: the own user's microphone on or off.</summary>
		public void ToggleMute()
		{
			if (CurrentUser != null)
				OnMuteUser?.Invoke(this, new CEventArgs<VoiceUser, bool>(CurrentUser, true));
		}

		/// <summary>Users whose voice stopped arriving half a second ago no longer talk.</summary>
		public void DoPeriodicTasks()
		{
			foreach (var voice in lastVoice.Where(v => DateTime.UtcNow - v.Value > TimeSpan.FromMilliseconds(500)).ToList())
			{
				DateTime time;
				lastVoice.TryRemove(voice.Key, out time);
				SetTalking(voice.Key, false);
			}
		}

		public void Dispose()
		{
			Leave(VoiceManagerState.Idle);
		}

		void OnUsersChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			var change = e as ItemPropertyChangedEventArgs;
			if (change != null && change.Sender == CurrentUser && change.PropertyName == "IsMuted" && CurrentUser.IsMuted)
				HandleVoiceEvent(null, false);
		}

		void AddUser(VoiceSessionMember member)
		{
			lock (Users)
				if (Users.Find(u => u.ID == member.ID) == null)
					Users.Add(VoiceUser.From(member));
		}

		void RemoveUser(int id)
		{
			lock (Users)
			{
				var user = Users.Find(u => u.ID == id);
				if (user != null)
					Users.Remove(user);
			}
		}

		void OnUserUpdated(UserUpdatedNotification n)
		{
			var user = Users.Find(u => u.ID == n.ID);
			if (user == null)
				return;
			user.DisplayName = n.DisplayName;
			user.AvatarUrl = n.AvatarUrl;
			user.InGameName = n.InGameName;
			user.InGameRegion = n.InGameRegion;
		}

		void SetTalking(int id, bool talking)
		{
			var user = Users.Find(u => u.ID == id);
			if (user != null)
				user.IsTalking = talking;
		}

		void Changed(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}
}

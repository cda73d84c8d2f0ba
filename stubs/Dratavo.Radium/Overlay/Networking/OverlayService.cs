/*
 * Stand-in of the client program's overlay service (Dratavo.exe): keeps the callback of each registered overlay
 * process and raises the events the plug-ins listen to for what the overlays send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Dratavo.Logging;
using NorsaRex;

namespace Dratavo.Radium.Overlay.Networking
{
	public delegate void OnCommandEventHandler(int sessionID, string command, string value);
	public delegate void OnUserCommandEventHandler(int sessionID, string command, int userID, string value);
	public delegate void OnAutoMatchHandler(int sessionID, AutoMatchArgs e);
	public delegate void OnAutoMatchUserResponseHandler(int sessionID, long hash, AutoMatchResponseChoice choice);

	public class OverlayClientEventArgs : EventArgs
	{
		public OverlayClientEventArgs(int sessionID, IOverlayServiceCallback client)
		{
			SessionID = sessionID;
			Client = client;
		}

		public int SessionID { get; private set; }

		public IOverlayServiceCallback Client { get; private set; }
	}

	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
	public class OverlayService : IOverlayService
	{
		readonly Dictionary<int, IOverlayServiceCallback> clients = new Dictionary<int, IOverlayServiceCallback>();
		readonly Dictionary<string, int> sessions = new Dictionary<string, int>();

		public event EventHandler<OverlayClientEventArgs> OnConnect;
		public event OnCommandEventHandler OnCommand;
		public event OnUserCommandEventHandler OnUserCommand;
		public event OnAutoMatchHandler OnAutoMatch;
		public event OnAutoMatchUserResponseHandler OnAutoMatchUserResponse;

		public void Register(int processID, string name, bool is64Bit, string gameName)
		{
			var client = OperationContext.Current.GetCallbackChannel<IOverlayServiceCallback>();
			lock (clients)
			{
				clients[processID] = client;
				sessions[OperationContext.Current.SessionId] = processID;
			}
			Logger.Info("Overlay registered", new { processID, name, is64Bit, gameName });
			OnConnect?.Invoke(this, new OverlayClientEventArgs(processID, client));
		}

		public void DebugMessage(int processID, string message) { Logger.Debug("Overlay " + processID + ": " + message); }

		public void RequestEvent(int processID, string eventName) { Logger.Debug("Overlay " + processID + " requests " + eventName); }

		public void SendCommand(int processID, string command, string value) { OnCommand?.Invoke(processID, command, value); }

		public void SendUserCommand(int processID, string command, int userID, string value) { OnUserCommand?.Invoke(processID, command, userID, value); }

		public void SendError(int processID, string errorType, string message) { Logger.Warn("Overlay " + processID + " error " + errorType + ": " + message); }

		public void SendAutoMatchEvent(int processID, AutoMatchArgs args) { OnAutoMatch?.Invoke(processID, args); }

		public void SendFileSystemEvent(int processID, InternalFileSystemEventData args) { Logger.Debug("Overlay " + processID + " file " + args.ChangeType + " " + args.FullPath); }

		public void SendChampionSelectEvent(int processID, ChampionSelectEventData args) { Logger.Debug("Overlay " + processID + " champion select"); }

		public void AutoMatchUserResponse(int processID, long sessionID, AutoMatchResponseChoice choice) { OnAutoMatchUserResponse?.Invoke(processID, sessionID, choice); }

		public void SendGameFriendsList(int processID, int gameID, GameFriendsList friendsList) { Logger.Debug("Overlay " + processID + " friends of game " + gameID, friendsList.Friends.Count); }

		public void Disconnect()
		{
			int processID;
			lock (clients)
				if (sessions.TryGetValue(OperationContext.Current.SessionId, out processID))
					clients.Remove(processID);
		}

		/// <summary>Calls the callback of the overlay registered as sessionID, or of every overlay for 0; an overlay gone is dropped.</summary>
		public void Trigger(int sessionID, Action<IOverlayServiceCallback> call)
		{
			List<KeyValuePair<int, IOverlayServiceCallback>> targets;
			lock (clients)
				targets = clients.Where(c => sessionID == 0 || c.Key == sessionID).ToList();
			foreach (var target in targets)
			{
				try
				{
					call(target.Value);
				}
				catch (Exception ex)
				{
					Logger.Warn(ex, "Overlay " + target.Key + " dropped");
					lock (clients)
						clients.Remove(target.Key);
				}
			}
		}
	}
}

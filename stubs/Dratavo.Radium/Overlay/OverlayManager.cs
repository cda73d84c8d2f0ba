/* Stand-in of the client program's overlay manager (Dratavo.exe): hosts the overlay service and sends events to the overlays. */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Dratavo.Radium.Overlay.Networking;
using NorsaRex;

namespace Dratavo.Radium.Overlay
{
	public class OverlayManager
	{
		public static readonly OverlayManager Instance = new OverlayManager();

		ServiceHost host;

		public OverlayService Service { get; } = new OverlayService();

		public void Host(Binding binding, string address)
		{
			host = new ServiceHost(Service);
			host.AddServiceEndpoint(typeof(IOverlayService), binding, address);
			host.Open();
		}

		public void Close()
		{
			if (host != null)
				host.Close();
			host = null;
		}

		public void TriggerEvent(string eventName, int gameID, int sessionID)
		{
			Service.Trigger(sessionID, c => c.TriggerSingleEvent(eventName));
		}

		/// <summary>Sends the event to the overlay of sessionID (0: all) through the callback that takes the argument's type.</summary>
		public void TriggerEvent(string eventName, object arg, int gameID, int sessionID)
		{
			Action<IOverlayServiceCallback> call;
			if (arg is VoiceUserEventData)
				call = c => c.TriggerEvent(eventName, (VoiceUserEventData)arg);
			else if (arg is VoiceUserEventData[])
				call = c => c.TriggerEventArray(eventName, (VoiceUserEventData[])arg);
			else if (arg is AutoMatchData)
				call = c => c.TriggerAutoMatchEvent(eventName, (AutoMatchData)arg);
			else if (arg is string[])
				call = c => c.TriggerStringArrayEvent(eventName, (string[])arg);
			else if (arg is RectData)
				call = c => c.TriggerRectEvent(eventName, (RectData)arg);
			else if (arg is bool)
				call = c => c.TriggerBoolEvent(eventName, (bool)arg);
			else if (arg is float || arg is double)
				call = c => c.TriggerFloatEvent(eventName, Convert.ToSingle(arg));
			else
				call = c => c.TriggerStringEvent(eventName, arg == null ? null : arg.ToString());
			Service.Trigger(sessionID, call);
		}
	}

	public enum GameStates
	{
		IN_GAME = 1,
		Menu,
		PlayLobby
	}

	public enum AutoMatchResponseChoice
	{
		AutoJoin,
		Creator,
		Cancel,
		NoAction
	}

	/// <summary>The settings of a watched game process; Current is the one of this process (in an overlay).</summary>
	public class ProcessConfig
	{
		public static ProcessConfig Current { get; set; } = new ProcessConfig();

		public int GameID { get; set; }
	}
}

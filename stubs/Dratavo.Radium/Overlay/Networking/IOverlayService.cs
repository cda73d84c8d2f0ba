/* The overlay's WCF contract, served by the client program (stand-in Dratavo.exe) and called by the overlay's OverlayClient (009). */
using System.Runtime.Serialization;
using System.ServiceModel;
using NorsaRex;

namespace Dratavo.Radium.Overlay.Networking
{
	[ServiceContract(CallbackContract = typeof(IOverlayServiceCallback))]
	public interface IOverlayService
	{
		[OperationContract]
		void Register(int processID, string name, bool is64Bit, string gameName);

		[OperationContract]
		void DebugMessage(int processID, string message);

		[OperationContract]
		void RequestEvent(int processID, string eventName);

		[OperationContract]
		void SendCommand(int processID, string command, string value);

		[OperationContract]
		void SendUserCommand(int processID, string command, int userID, string value);

		[OperationContract]
		void SendError(int processID, string errorType, string message);

		[OperationContract]
		void SendAutoMatchEvent(int processID, AutoMatchArgs args);

		[OperationContract]
		void SendFileSystemEvent(int processID, InternalFileSystemEventData args);

		[OperationContract]
		void SendChampionSelectEvent(int processID, ChampionSelectEventData args);

		[OperationContract]
		void AutoMatchUserResponse(int processID, long sessionID, AutoMatchResponseChoice choice);

		[OperationContract]
		void SendGameFriendsList(int processID, int gameID, GameFriendsList friendsList);

		[OperationContract]
		void Disconnect();
	}

	public interface IOverlayServiceCallback
	{
		[OperationContract(IsOneWay = true)]
		void TriggerAutoMatchEvent(string eventName, AutoMatchData arg);

		[OperationContract(IsOneWay = true)]
		void TriggerEvent(string eventName, VoiceUserEventData arg);

		[OperationContract(IsOneWay = true)]
		void TriggerEventArray(string eventName, VoiceUserEventData[] arg);

		[OperationContract(IsOneWay = true)]
		void TriggerSingleEvent(string eventName);

		[OperationContract(IsOneWay = true)]
		void TriggerStringEvent(string eventName, string arg);

		[OperationContract(IsOneWay = true)]
		void TriggerStringArrayEvent(string eventName, string[] arg);

		[OperationContract(IsOneWay = true)]
		void TriggerRectEvent(string eventName, RectData rect);

		[OperationContract(IsOneWay = true)]
		void TriggerFloatEvent(string eventName, float value);

		[OperationContract(IsOneWay = true)]
		void TriggerBoolEvent(string eventName, bool value);
	}

	[DataContract]
	public class ChampionSelectEventData
	{
	}

	[DataContract]
	public class RectData
	{
	}

	public enum ConnectionStatus
	{
		Fault
	}

	public class ConnectionArgs : System.EventArgs
	{
		public ConnectionArgs(ConnectionStatus status)
		{
			Status = status;
		}

		public ConnectionStatus Status { get; private set; }
	}
}

using System;
using Dratavo.SocketMessages;
using ProtoBuf;

namespace NorsaRex.Contracts
{
	/// <summary>
	/// Contains information about why a user disconnected from a voice session.
	/// </summary>
	[ProtoContract]
	public class UserDisconnectNotification : Contract<UserDisconnectNotification>
	{
		/// <summary>
		/// Gets or sets the ID of the user who is disconnecting.
		/// </summary>
		/// <value>The ID of the affected user.</value>
		[ProtoMember(1)]
		public Int32 AffectedUserID { get; set; }

		/// <summary>
		/// Gets or sets the user id who's calling for the disconnect. If the user disconnected due
		/// to an error, the value will be 0, or the user that the affected user was disconnected to.
		/// </summary>
		[ProtoMember(2)]
		public Int32 InitiatingUserID { get; set; }

		/// <summary>
		/// Gets or sets the reason why the user was disconnected.
		/// </summary>
		/// <value>A UserDisconnectReason indicating the reason why the user was disconnected.</value>
		[ProtoMember(3)]
		public UserDisconnectReason Reason { get; set; }

		/// <summary>
		/// Gets or sets the timestamp that the user left the room.
		/// </summary>
		[ProtoMember(4)]
		public DateTime Timestamp { get; set; }
	}
}

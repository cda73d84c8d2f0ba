using System;
using ProtoBuf;
using Dratavo.SocketMessages;

namespace NorsaRex.Contracts
{
	/// <summary>
	/// Contains information about a voice session member.
	/// </summary>
	[ProtoContract]
	public class UserJoinedNotification : Contract<UserJoinedNotification>
	{
		/// <summary>
		/// Gets or sets the member to the voice session.
		/// </summary>
		/// <value>The member to the voice session.</value>
		[ProtoMember(1)]
		public VoiceSessionMember User { get; set; }

		/// <summary>
		/// Gets or sets the timestamp that the user joined the room.
		/// </summary>
		[ProtoMember(2)]
		public DateTime Timestamp { get; set; }
	}
}

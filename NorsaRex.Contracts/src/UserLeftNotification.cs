using System;
using Dratavo.SocketMessages;
using ProtoBuf;

namespace NorsaRex.Contracts
{
	[ProtoContract]
	public class UserLeftNotification : Contract<UserLeftNotification>
	{
		/// <summary>
		/// Gets or sets the user ID of the user who has left.
		/// </summary>
		[ProtoMember(1)]
		public Int32 UserID { get; set; }

		/// <summary>
		/// Gets or sets the timestamp of when the user left the voice service.
		/// </summary>
		[ProtoMember(2)]
		public DateTime Timestamp { get; set; }
	}
}

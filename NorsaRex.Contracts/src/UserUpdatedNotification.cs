using System;
using Dratavo.SocketMessages;
using ProtoBuf;

namespace NorsaRex.Contracts
{
	/// <summary>
	/// Indicates that a user's metadata has been updated.
	/// </summary>
	[ProtoContract]
	public class UserUpdatedNotification : Contract<UserUpdatedNotification>
	{
		/// <summary>
		/// Gets or sets the value that indicates the user ID of the target user.
		/// </summary>
		[ProtoMember(1)]
		public int ID { get; set; }

		/// <summary>
		/// Gets or sets the desired display name of the user.
		/// </summary>
		[ProtoMember(2)]
		public String DisplayName { get; set; }

		/// <summary>
		/// Gets or sets the desired URL to the player's avatar.
		/// </summary>
		[ProtoMember(3)]
		public String AvatarUrl { get; set; }

		/// <summary>
		/// Gets or sets the desired in-game region of the user.
		/// </summary>
		[ProtoMember(4)]
		public String InGameRegion { get; set; }

		/// <summary>
		/// Gets or sets the desired in-game name of the user.
		/// </summary>
		[ProtoMember(5)]
		public String InGameName { get; set; }

		/// <summary>
		/// Gets or sets whether or not the user has been muted by a moderator.
		/// </summary>
		[ProtoMember(6)]
		public Boolean IsModMuted { get; set; }

		/// <summary>
		/// Gets or sets whether or not the user has been deafened by a moderator.
		/// </summary>
		[ProtoMember(7)]
		public Boolean IsModDeafened { get; set; }

		/// <summary>
		/// Gets or sets the codec used by the client for video playback.
		/// </summary>
		[ProtoMember(8)]
		public CodecInfo VideoCodec { get; set; }
	}
}

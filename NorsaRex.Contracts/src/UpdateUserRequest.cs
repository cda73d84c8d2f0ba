using System;
using Dratavo.SocketMessages;
using ProtoBuf;

namespace NorsaRex.Contracts
{
	/// <summary>
	/// Requests that the service update meta-data about the user.
	/// </summary>
	[ProtoContract]
	public class UpdateUserRequest : Contract<UpdateUserRequest>
	{
		/// <summary>
		/// Gets or sets the desired display name of the user.
		/// </summary>
		[ProtoMember(1)]
		public String DisplayName { get; set; }

		/// <summary>
		/// Gets or sets the desired URL to the player's avatar.
		/// </summary>
		[ProtoMember(2)]
		public String AvatarUrl { get; set; }

		/// <summary>
		/// Gets or sets the desired URL to the player's small avatar.
		/// </summary>
		[ProtoMember(3)]
		public String SmallAvatarUrl { get; set; }

		/// <summary>
		/// Gets or sets the desired in-game name of the user.
		/// </summary>
		[ProtoMember(4)]
		public String InGameName { get; set; }

		/// <summary>
		/// Gets or sets the desired in-game region of the user.
		/// </summary>
		[ProtoMember(5)]
		public String InGameRegion { get; set; }

		/// <summary>
		/// Gets or sets the desired video support state of the user.
		/// </summary>
		[ProtoMember(6)]
		public Boolean? SupportsVideo { get; set; }

		/// <summary>
		/// Gets or sets the preferred decoder the user wants the host to send.
		/// </summary>
		[ProtoMember(7)]
		public CodecInfo VideoCodec { get; set; }
	}
}

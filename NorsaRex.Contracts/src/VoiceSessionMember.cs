using System;
using ProtoBuf;

namespace NorsaRex.Contracts
{
	/// <summary>
	/// A member of a voice session, as the user list and the join notifications carry it.
	/// </summary>
	[ProtoContract]
	public class VoiceSessionMember
	{
		[ProtoMember(1)]
		public int ID { get; set; }

		[ProtoMember(2)]
		public String DisplayName { get; set; }

		[ProtoMember(3)]
		public String AvatarUrl { get; set; }

		[ProtoMember(4)]
		public String InGameRegion { get; set; }

		[ProtoMember(5)]
		public String InGameName { get; set; }
	}
}

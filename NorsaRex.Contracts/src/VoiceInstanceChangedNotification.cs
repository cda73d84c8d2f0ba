using Dratavo.SocketMessages;
using ProtoBuf;

namespace NorsaRex.Contracts
{
	/// <summary>
	/// Indicates that a voice instance type has changed.
	/// </summary>
	[ProtoContract]
	public class VoiceInstanceChangedNotification : Contract<VoiceInstanceChangedNotification>
	{
		/// <summary>
		/// Gets or sets the new type of the voice instance.
		/// </summary>
		/// <value>The type of the new.</value>
		[ProtoMember(1)]
		public VoiceInstanceType NewType
		{
			get;
			set;
		}
	}
}

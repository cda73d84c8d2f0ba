/*
 * Contract message holding a single client ID, which protobuf serializes as field number 1.
 */
using Dratavo.SocketMessages;
using ProtoBuf;

namespace NorsaRex.Contracts
{
	[ServiceContract]
	[ProtoContract]
	public class TransmitStartNotification : Contract<TransmitStartNotification>
	{
		[ProtoMember(1)]
		public int ClientID { get; set; }
	}
}

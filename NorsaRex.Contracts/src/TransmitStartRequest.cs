using System;
using Dratavo.SocketMessages;
using ProtoBuf;

namespace NorsaRex.Contracts
{
	[ProtoContract]
	[ServiceContract]
	public class TransmitStartRequest : Contract<TransmitStartRequest>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NorsaRex.Contracts.TransmitStartRequest"/> class.
		/// </summary>
		public TransmitStartRequest()
		{
			Signal = true;
		}
		[ProtoMember(1)]
		public Boolean Signal { get; set; }
	}
}

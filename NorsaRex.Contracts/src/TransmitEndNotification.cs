using System;
using Dratavo.SocketMessages;
using ProtoBuf;

namespace NorsaRex.Contracts
{
	/// <summary>
	/// Breaks connection from a client sender to a host.
	/// </summary>
	[ProtoContract]
	public class TransmitEndNotification : Contract<TransmitEndNotification>
	{
		/// <summary>
		/// Gets or sets the client ID who stopped sending data to the host.
		/// </summary>
		[ProtoMember(1)]
		public Int32 ClientID { get; set; }
	}
}

using System;
using Dratavo.SocketMessages;
using ProtoBuf;

namespace NorsaRex.Contracts
{
	/// <summary>
	/// Notifies the host that the sender is going to end the connection.
	/// </summary>
	[ProtoContract]
	public class TransmitEndRequest : Contract<TransmitEndRequest>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NorsaRex.Contracts.TransmitEndRequest"/> class.
		/// </summary>
		public TransmitEndRequest()
		{
			Signal = true;
		}
		/// <summary>
		/// Gets or sets the signal flag of the request.
		/// </summary>
		[ProtoMember(1)]
		public Boolean Signal
		{
			get;
			set;
		}
	}
}

using System;
using Dratavo.SocketMessages;

namespace NorsaRex.Contracts
{
	/// <summary>
	/// Sends an answer to an offer received from the host.
	/// </summary>
	[ServiceContract(ServiceContractDirection.ClientToHost)]
	public class SessionDescriptionAnswer : Contract<SessionDescriptionAnswer>
	{
		/// <summary>
		/// Gets or sets a value that specifies SDP data.
		/// </summary>
		public String Description { get; set; }
	}
}

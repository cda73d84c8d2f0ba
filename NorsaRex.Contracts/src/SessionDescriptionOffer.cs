using System;
using Dratavo.SocketMessages;


namespace NorsaRex.Contracts
{
	/// <summary>
	/// Contains a session definition that the client may receive.
	/// </summary>
	[ServiceContract(ServiceContractDirection.HostToClient)]
	public class SessionDescriptionOffer : Contract<SessionDescriptionOffer>
	{
		/// <summary>
		/// Gets or sets a value that contains the description of a session.
		/// </summary>
		public String Description { get; set; }
	}
}

namespace NorsaRex.Contracts
{
	public class VoiceHostConfigurationResponse
	{
		/// <summary>
		/// Gets or sets the voice host configurartion.
		/// </summary>
		/// <value>The voice host configurartion.</value>
		public VoiceHostConfigurationContract Configuration { get; set; }
	}
}

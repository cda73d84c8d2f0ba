namespace NorsaRex.Contracts
{
	public class VoiceHostConfigurationResponse
	{
		/// <summary>
		/// Gets or sets the voice host configuration.
		/// </summary>
		/// <value>The voice host configuration.</value>
		public VoiceHostConfigurationContract Configuration { get; set; }
	}
}

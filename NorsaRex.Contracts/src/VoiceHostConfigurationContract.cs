using System;

namespace NorsaRex.Contracts
{
	public class VoiceHostConfigurationContract
	{
		/// <summary>
		/// Gets or sets the max users per voice session.
		/// </summary>
		/// <value>The max users per voice session.</value>
		public Int32 MaxUsersPerVoiceSession { get; set; }

		public Int32 MaxUsersPerVideoSession { get; set; }
	}
}

/* Stand-in of the client program's audio manager (Dratavo.exe): the levels are kept in memory, no sound device is opened. */
using System;

namespace Dratavo.Radium.Voice.Audio
{
	public class AudioManager : IDisposable
	{
		public static readonly AudioManager Instance = new AudioManager();

		/// <summary>Microphone level (0..1) from which speech is sent.</summary>
		public float VoiceActivationLevel { get; set; } = 0.03f;

		public double RecordingVolumeLevel { get; set; } = 1.0;

		public double PlaybackVolumeLevel { get; set; } = 1.0;

		public void Dispose()
		{
		}
	}
}

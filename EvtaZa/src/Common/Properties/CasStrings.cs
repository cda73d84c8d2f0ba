/*
 * The library's message texts.
 */
namespace EvtaZa.Common.Properties
{
    /// <summary>
    /// Constants, so the compiler copies each text into the code that uses it.
    /// </summary>
    internal static class CasStrings
    {
        internal const string _070_FailedToUnmuteAudioDevice = "Failed to unmute the audio device.";
        internal const string _071_FailedToMuteAudioDevice = "Failed to mute the audio device.";
    }
}

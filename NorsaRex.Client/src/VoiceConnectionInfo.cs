/*
 * Holds the settings for one voice connection: the server address and instance id, the joining
 * user's display and in-game identity, two tokens and the codec to use.
 */
using System.Net;
using NorsaRex.Contracts;

namespace NorsaRex.Client
{
    /// <summary>
    /// Where a voice session is and who joins it.
    /// </summary>
    public class VoiceConnectionInfo
    {
        public IPAddress IPAddress { get; set; }
        public string InstanceID { get; set; }
        public string DisplayName { get; set; }
        public string AvatarUrl { get; set; }
        /// <summary>
        /// UserID and AccessToken are nullable, so an unset value stays null rather than becoming
        /// zero.
        /// </summary>
        public int? UserID { get; set; }
        public string InGameName { get; set; }
        public string InGameRegion { get; set; }
        public long? AccessToken { get; set; }
        public string AuthToken { get; set; }
        public CodecInfo CodecInfo { get; set; }
    }
}

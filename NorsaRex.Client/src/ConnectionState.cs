namespace NorsaRex.Client
{
    /// <summary>
    /// The steps of a VoiceClient's join: Joining, Connecting (join request sent), Handshaking (UDP), Connected.
    /// </summary>
    public enum ConnectionState
    {
        Disconnected,

        Joining,

        Connecting,

        Handshaking,

        Connected
    }
}

namespace Dratavo.SocketInterface
{
    /// <summary>
    /// Disconnect reason for any socket host that is disconnected.
    /// </summary>
    public enum SocketDisconnectReason
    {
        Unknown = 0x00000001,
        NotAuthenticated = 0x00000002,
        SocketError = 0x00000003,
        NoData = 0x00000004,
        ProcessingError = 0x00000005,
        UserInitiated = 0x00000006,
        IdleTimeout = 0x00000007,
        HandshakeFailure = 0x00000008,
        JoinFailure = 0x00000009,
        Dispose = 0x0000000A,
        FailedKeepAlive = 0x0000000B
    }
}

namespace Dratavo.SocketInterface
{
    /// <summary>
    ///  The ChannelType enum indicates what on-the-wire protocols are
    ///  available for messaging.
    /// </summary>
    public enum ChannelType
    {
        Tcp = 0x00000001,
        Udp = 0x00000002
    }
}

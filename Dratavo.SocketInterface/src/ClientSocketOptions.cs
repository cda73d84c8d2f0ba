namespace Dratavo.SocketInterface
{
    /// <summary>
    /// Indicates what Client sockets (TCP, UDP, or Both) are
    /// available.
    /// </summary>
    public enum ClientSocketOptions
    {
        /// <summary>
        /// Client with TcpSocket only
        /// </summary>
        TcpOnly = 0,
        /// <summary>
        /// Client with UdpSocket only
        /// </summary>
        UdpOnly = 1,
        /// <summary>
        /// Client with TcpSocket and UdpSocket
        /// </summary>
        TcpAndUdp = 2,
    }
}

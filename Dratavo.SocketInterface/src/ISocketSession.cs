namespace Dratavo.SocketInterface
{
    using System;
    using System.Security.Cryptography;

    public interface ISocketSession
        : IDisposable
    {
        /// <summary>
        /// The socket layer SessionID that uniquely identifies this connection
        /// </summary>
        string SessionID { get; }

        /// <summary>
        /// Executes a socket layer disconnect.
        /// </summary>
        void Disconnect();

        SymmetricAlgorithm EncryptionAlgorithm { get; }
    }
}

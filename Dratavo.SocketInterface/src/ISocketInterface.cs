namespace Dratavo.SocketInterface
{
    using System.Security.Cryptography;

    /// <summary>
    /// A connection as the contract dispatchers see it.
    /// </summary>
    public interface ISocketInterface
    {
        SymmetricAlgorithm EncryptionAlgorithm { get; }
    }
}

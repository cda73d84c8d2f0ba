/*
 * Contracts turn themselves into a Message or a JSON string for one session, optionally using a
 * symmetric algorithm.
 */
namespace Dratavo.SocketInterface
{
    using System.Security.Cryptography;

    /// <summary>
    /// Special interface for messaging implementation.
    /// </summary>
    public interface IContract
    {
        Message ToMessage(int sessionID, SymmetricAlgorithm encryptionAlgorithm = null);

        string ToJsonMessage(int sessionID, SymmetricAlgorithm encryptedAlgorithm = null);
    }
}

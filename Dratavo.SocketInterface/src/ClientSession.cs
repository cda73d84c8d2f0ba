using System;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace Dratavo.SocketInterface
{
  public class ClientSession : ISocketSession, IDisposable
  {
    /// <summary>
    /// The SessionID represents the ID of the registered SocketSession and is needed to uniquely assign TCP and UDP connections to a connected client.
    /// </summary>
    public string SessionID { get; private set; }
    /// <summary>
    /// The encryption algorithm used for this session.
    /// </summary>
    public SymmetricAlgorithm EncryptionAlgorithm { get; private set; }

    /// <summary>
    /// Default constructor to set all the needed properties.
    /// </summary>
    public ClientSession(string sessionID, SymmetricAlgorithm encryptionAlgorithm = null)
    {
      SessionID = sessionID;
      EncryptionAlgorithm = encryptionAlgorithm;
    }

    public void Disconnect()
    {
    }

    public void Dispose()
    {
      if(EncryptionAlgorithm != null)
      {
        try
        {
          EncryptionAlgorithm.Dispose();
        }
        catch(Exception)
        {
        }
      }
    }
  }
}

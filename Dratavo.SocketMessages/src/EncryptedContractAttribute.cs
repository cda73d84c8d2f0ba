using System;

namespace Dratavo.SocketMessages
{
    /// <summary>
    /// This attribute makes it possible for a contract to be encrypted. Adding the 
    /// contract:
    /// 
    ///     [EncryptedContract]
    ///     public class MyContract : Contract&lt;MyContract&gt;
    /// 
    /// does not enable encryption, it's is up to user code to encrypt and decrypt the
    /// contract when sending and receiving.
    /// 
    /// </summary>
    public class EncryptedContractAttribute : Attribute
    {
    }
}

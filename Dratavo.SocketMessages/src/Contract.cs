using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using Newtonsoft.Json;
using ProtoBuf;
using ProtoBuf.Meta;
using Dratavo.MurmurHash;
using Dratavo.Logging;
using Dratavo.SocketInterface;
using System.IO;

namespace Dratavo.SocketMessages
{
    /// <summary>
    /// Annotated C# class that can serialze and deserialize from Protobuf.
    /// </summary>
    /// 
    /// <typeparam name="T"></typeparam>
    public abstract class Contract<T> : IContract
    {
        /// <summary>
        /// Hash of the contract's full type name (or its namespace and service contract name),
        /// used to identify the type of a message.
        /// </summary>
        public static int MessageType;

        /// <summary>
        /// True when the contract is annotated as a protobuf contract.
        /// </summary>
        public static bool IsSerialized;

        /// <summary>
        /// True when the contract is annotated with EncryptedContractAttribute.
        /// </summary>
        public static bool IsEncrypted;

        /// <summary>
        /// Calc MurmurHash for faster dict searches on the client.
        /// </summary>
        static Contract()
        {
            var messageTypeToBytes = System.Text.Encoding.ASCII.GetBytes(typeof(T).FullName);

            ServiceContractAttribute sc = Attribute.GetCustomAttributes(typeof(T), typeof(ServiceContractAttribute)).FirstOrDefault() as ServiceContractAttribute;
            if (sc != null && sc.Name != null)
            {
                messageTypeToBytes = System.Text.Encoding.ASCII.GetBytes(typeof(T).Namespace + "." + sc.Name);
            }

            Contract<T>.MessageType = (int)MurmurHash2.GetHashCode(ref messageTypeToBytes, messageTypeToBytes.Length, 1);

            Contract<T>.IsSerialized = Attribute.GetCustomAttributes(typeof(T), typeof(ProtoBuf.ProtoContractAttribute)).Any();
            Contract<T>.IsEncrypted = Attribute.GetCustomAttributes(typeof(T), typeof(EncryptedContractAttribute)).Any();


            try
            {
                if(Contract<T>.IsSerialized)
                {
                    ContractSerializer.PrepareSerializer<T>();
                }
            }
            catch(Exception ex)
            {
                Logger.Error(ex, "Could not prepare default contract serializer", null);
            }
        }

        /// <summary>
        /// Default Json message format - returns a JsonMessage (can be serialized to raw Json.
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string ToJsonMessage(int sessionID = 0, SymmetricAlgorithm encryptionAlgorithm = null)
        {
            var json = new JsonMessage<Contract<T>>()
            {
                TypeID = Contract<T>.MessageType,
                Body = this
            };

            return JsonConvert.SerializeObject(json);
        }

        /// <summary>
        /// Default Protobuffer message format - returns a binary Message (can be serialized to raw protobinary).
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual Message ToMessage(int sessionID = 0, SymmetricAlgorithm encryptionAlgorithm = null)
        {
            byte[] bytes;

            using (var ms = new MemoryStream())
            {
                ms.Position = 0;
                ContractSerializer.Serialize(ms, this);
                bytes = ms.ToArray();
            }
            
            // set encrypted message
            if(Contract<T>.IsEncrypted && encryptionAlgorithm != null)
            {
                bytes = CryptoHelper.Encrypt(encryptionAlgorithm, bytes);
            }

            // report issues
            if(bytes.Length == 0)
            {
                throw new System.InvalidOperationException("Cannot send empty binary message, not supported by java client - " + typeof(T).Name + ", add a field (boolean ext_empty_message = true;) with default value to make it have a length.");
            }

            if(bytes.Length > Message.MaxMessageSize)
            {
                Logger.Warn("Contract [" + bytes.Length + "b] contains more bytes than the packet size allows, which creates subpackets - " + typeof(T).Name);
            }

            return Message.FromOutgoing(sessionID, bytes, Contract<T>.MessageType, Contract<T>.IsSerialized);
        }

        /// <summary>
        /// Default parser - not supported, contracts that are not protobuf contracts override this.
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void ParseMessage(Message message)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Default validate just succeeds (eg nothing to validate).
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual bool Validate()
        {
            return true;
        }


        /// <summary>
        /// Create a contract from a Message
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static T FromMessage(Message message, SymmetricAlgorithm encryptionAlgorithm = null)
        {
            // convert into a specific message
            T ret;
            // must read message body since it might be subpacket message
            byte[] body = message.GetBody();

            // encrypted messages only exist as serialized messages, never as json
            if(Contract<T>.IsEncrypted && encryptionAlgorithm != null)
            {
                body = CryptoHelper.Decrypt(encryptionAlgorithm, body);
            }

            using (var ms = new MemoryStream(body))
            {
                ms.Position = 0;
                ret = ContractSerializer.Deserialize<T>(ms);
            }


            return ret;
        }
    }
}

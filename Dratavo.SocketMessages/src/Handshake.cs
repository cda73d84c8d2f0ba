/*
 * Defines a protobuf message with one boolean field, Signal, that the parameterless constructor
 * sets to true. Its ServiceContract attribute gives no name, so Contract<Handshake> hashes the
 * full type name to get its message type.
 */
using ProtoBuf;

namespace Dratavo.SocketMessages
{
    /// <summary>
    /// Example message: Handshake
    /// </summary>
    [ServiceContract(ServiceContractDirection.Request | ServiceContractDirection.Notification)]
    [ProtoContract]
    public class Handshake : Contract<Handshake>
    {
        /// <summary>
        /// Default constructor - for serialization.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Handshake()
        {
            this.Signal = true;
        }

        bool signal;

        /// <summary>
        /// Field number 1 is the wire identity of Signal, so changing it breaks peers that decode
        /// this message.
        /// </summary>
        [ProtoMember(1)]
        public bool Signal { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return signal; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { signal = value; } }
    }
}

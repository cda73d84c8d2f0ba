/*
 * Protobuf message carrying one byte array. Its bare ServiceContract attribute has no name, so the
 * message type hash comes from the full type name.
 */
using ProtoBuf;

namespace Dratavo.SocketMessages
{
    /// <summary>
    /// For debugging purposes.
    /// </summary>
    [ProtoContract]
    [ServiceContract]
    public class TestContract : Contract<TestContract>
    {
        byte[] message;

        [ProtoMember(1)]
        public byte[] Message { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return message; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { message = value; } }
    }
}

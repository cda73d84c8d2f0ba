using ProtoBuf;
using Dratavo.SocketInterface;

namespace Dratavo.SocketMessages
{
    /// <summary>
    /// Example message:  ConnectContract
    /// </summary>
    [ProtoContract]
    public class ConnectContract : Contract<ConnectContract>
    {
        string sessionId;

        /// <summary>
        /// Full session token as a string.
        /// </summary>
        [ProtoMember(1)]
        public string SessionID { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return sessionId; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { sessionId = value; } }
    }
}

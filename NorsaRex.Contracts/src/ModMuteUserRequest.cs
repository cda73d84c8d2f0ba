/*
 * Protobuf request carrying a user ID and a Mute flag, marked with the ServerBound direction; tags
 * 1 and 2 fix its wire layout.
 */
using Dratavo.SocketMessages;

namespace NorsaRex.Contracts
{
  [ProtoBuf.ProtoContract]
  [ServiceContract(ServiceContractDirection.ServerBound)]
  public class ModMuteUserRequest : Contract<ModMuteUserRequest>
  {
    [ProtoBuf.ProtoMember(1)]
    public int UserID { get; set; }

    [ProtoBuf.ProtoMember(2)]
    public bool Mute { get; set; }
  }
}

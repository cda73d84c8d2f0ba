/*
 * Protobuf request whose only field is a user ID, marked with the ServerBound direction.
 */
using Dratavo.SocketMessages;

namespace NorsaRex.Contracts
{
  [ProtoBuf.ProtoContract]
  [ServiceContract(ServiceContractDirection.ServerBound)]
  public class ModKickUserRequest : Contract<ModKickUserRequest>
  {
    [ProtoBuf.ProtoMember(1)]
    public int UserID { get; set; }
  }
}

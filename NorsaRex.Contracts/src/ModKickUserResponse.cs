/*
 * Protobuf reply whose only field is a Success flag, marked with the ClientBound direction.
 */
using Dratavo.SocketMessages;

namespace NorsaRex.Contracts
{
  [ProtoBuf.ProtoContract]
  [ServiceContract(ServiceContractDirection.ClientBound)]
  public class ModKickUserResponse : Contract<ModKickUserResponse>
  {
    [ProtoBuf.ProtoMember(1)]
    public bool Success { get; set; }
  }
}

/*
 * Protobuf reply whose only field is a Success flag, marked with the ClientBound direction.
 */
using Dratavo.SocketMessages;

namespace NorsaRex.Contracts
{
  [ProtoBuf.ProtoContract]
  [ServiceContract(ServiceContractDirection.ClientBound)]
  public class ModDeafenUserResponse : Contract<ModDeafenUserResponse>
  {
    [ProtoBuf.ProtoMember(1)]
    public bool Success { get; set; }
  }
}

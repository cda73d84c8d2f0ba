/*
 * Protobuf request with one bool flag that starts true, as in LeaveSessionRequest, but marked
 * ServiceContract with no direction given.
 */
using Dratavo.SocketMessages;

namespace NorsaRex.Contracts
{
  [ProtoBuf.ProtoContract]
  [ServiceContract]
  public class ReJoinSessionRequest : Contract<ReJoinSessionRequest>
  {
    [ProtoBuf.ProtoMember(1)]
    public bool Signal { get; set; }

    public ReJoinSessionRequest()
      : base()
    {
      Signal = true;
    }
  }
}

/*
 * Protobuf request with a single bool flag that starts true.
 */
using Dratavo.SocketMessages;

namespace NorsaRex.Contracts
{
  [ProtoBuf.ProtoContract]
  public class LeaveSessionRequest : Contract<LeaveSessionRequest>
  {
    [ProtoBuf.ProtoMember(1)]
    public bool Signal { get; set; }

    public LeaveSessionRequest()
      : base()
    {
      // True differs from the bool default, so protobuf-net writes the field instead of skipping
      // it.
      Signal = true;
    }
  }
}

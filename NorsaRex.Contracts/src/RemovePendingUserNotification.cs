/*
 * Protobuf notification naming one pending user's ID and a RemovePendingUserReason value, at wire
 * tags 1 and 2.
 */
using Dratavo.SocketMessages;

namespace NorsaRex.Contracts
{
  [ProtoBuf.ProtoContract]
  public class RemovePendingUserNotification : Contract<RemovePendingUserNotification>
  {
    [ProtoBuf.ProtoMember(1)]
    public int UserID { get; set; }

    [ProtoBuf.ProtoMember(2)]
    public RemovePendingUserReason Reason { get; set; }
  }
}

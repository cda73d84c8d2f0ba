/*
 * Protobuf message carrying a batch of pending users, each one serialized as a nested PendingUser
 * record.
 */
using Dratavo.SocketMessages;

namespace NorsaRex.Contracts
{
  [ProtoBuf.ProtoContract]
  public class AddPendingUsersNotification : Contract<AddPendingUsersNotification>
  {
    [ProtoBuf.ProtoMember(1)]
    public PendingUser[] Users { get; set; }
  }
}

/*
 * Protobuf record for one pending user with an ID, display name and avatar URL;
 * AddPendingUsersNotification sends an array of these.
 */
using Dratavo.SocketMessages;

namespace NorsaRex.Contracts
{
  [ProtoBuf.ProtoContract]
  public class PendingUser : Contract<PendingUser>
  {
    [ProtoBuf.ProtoMember(1)]
    public int UserID { get; set; }

    [ProtoBuf.ProtoMember(2)]
    public string DisplayName { get; set; }

    [ProtoBuf.ProtoMember(3)]
    public string AvatarUrl { get; set; }
  }
}

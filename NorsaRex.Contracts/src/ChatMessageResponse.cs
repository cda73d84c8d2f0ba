/*
 * Protobuf reply giving a ChatMessageStatus, a timestamp and a ClientID Guid, which
 * ChatMessageRequest also carries at its tag 2.
 */
using System;
using Dratavo.SocketMessages;

namespace NorsaRex.Contracts
{
  [ProtoBuf.ProtoContract]
  public class ChatMessageResponse : Contract<ChatMessageResponse>
  {
    [ProtoBuf.ProtoMember(1)]
    public ChatMessageStatus Status { get; set; }

    [ProtoBuf.ProtoMember(2)]
    public DateTime Timestamp { get; set; }

    [ProtoBuf.ProtoMember(3)]
    public Guid ClientID { get; set; }
  }
}

/*
 * Protobuf message carrying one chat message as a sender ID, body text and timestamp.
 */
using System;
using Dratavo.SocketMessages;

namespace NorsaRex.Contracts
{
  [ProtoBuf.ProtoContract]
  public class ChatMessageNotification : Contract<ChatMessageNotification>
  {
    /// <summary>
    /// Tags 1 to 3 are the wire field numbers, so renumbering them breaks peers built against the
    /// old numbers.
    /// </summary>
    [ProtoBuf.ProtoMember(1)]
    public int SenderID { get; set; }

    [ProtoBuf.ProtoMember(2)]
    public string Body { get; set; }

    [ProtoBuf.ProtoMember(3)]
    public DateTime Timestamp { get; set; }
  }
}

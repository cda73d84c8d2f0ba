/*
 * Protobuf request with a chat body and a Guid; ChatMessageResponse carries a Guid of the same
 * name at its tag 3.
 */
using System;
using Dratavo.SocketMessages;

namespace NorsaRex.Contracts
{
  [ProtoBuf.ProtoContract]
  public class ChatMessageRequest : Contract<ChatMessageRequest>
  {
    [ProtoBuf.ProtoMember(1)]
    public string Body { get; set; }

    [ProtoBuf.ProtoMember(2)]
    public Guid ClientID { get; set; }
  }
}

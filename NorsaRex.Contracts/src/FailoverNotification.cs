/*
 * Protobuf notification naming another endpoint by host name, IP address string and port, with an
 * optional access token and a reason code.
 */
using Dratavo.SocketMessages;

namespace NorsaRex.Contracts
{
  [ProtoBuf.ProtoContract]
  public class FailoverNotification : Contract<FailoverNotification>
  {
    [ProtoBuf.ProtoMember(1)]
    public string HostName { get; set; }

    [ProtoBuf.ProtoMember(2)]
    public string IPAddress { get; set; }

    [ProtoBuf.ProtoMember(3)]
    public int Port { get; set; }

    /// <summary>
    /// Nullable, so a missing token stays null rather than zero, and protobuf-net writes nothing
    /// for null.
    /// </summary>
    [ProtoBuf.ProtoMember(4)]
    public long? AccessToken { get; set; }

    [ProtoBuf.ProtoMember(5)]
    public FailoverNotificationReason Reason { get; set; }
  }
}

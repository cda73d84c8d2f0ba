/*
 * Plain protobuf record describing a codec by name, packet duration, sample rate and video size;
 * unlike every other message type here, it does not derive from Contract.
 */
using ProtoBuf;

namespace NorsaRex.Contracts
{
  [ProtoContract]
  public class CodecInfo
  {
    [ProtoMember(1)]
    public string Name { get; set; }

    [ProtoMember(2)]
    public uint PacketMilliseconds { get; set; }

    [ProtoMember(3)]
    public uint SampleRate { get; set; }

    [ProtoMember(4)]
    public int VideoWidth { get; set; }

    [ProtoMember(5)]
    public int VideoHeight { get; set; }
  }
}

/*
 * Defines a protobuf-net contract enum of twenty message kinds, numbered 1 to 20. Protocol Buffers
 * serializes an enum by its integer value, so each number here is part of the wire format that
 * both sides of the exchange must agree on.
 */
namespace NorsaRex.ClientAPI
{
    /// <summary>
    /// The contract name and each member name are set explicitly, so a C# identifier could be
    /// renamed without changing the names protobuf-net uses for the contract.
    /// </summary>
    [ProtoBuf.ProtoContractAttribute(Name="MessageType")]
    public enum MessageType
    {
        /// <summary>
        /// Numbering starts at 1, so a default(MessageType) of 0 names no member. Each attribute
        /// Value equals its member's own value, and reassigning a number would make stored or
        /// in-flight data decode as a different kind.
        /// </summary>
        [ProtoBuf.ProtoEnumAttribute(Name="Register", Value=1)]
        Register = 1,

        [ProtoBuf.ProtoEnumAttribute(Name="DebugMessage", Value=2)]
        DebugMessage = 2,

        [ProtoBuf.ProtoEnumAttribute(Name="Disconnect", Value=3)]
        Disconnect = 3,

        [ProtoBuf.ProtoEnumAttribute(Name="RequestEvent", Value=4)]
        RequestEvent = 4,

        [ProtoBuf.ProtoEnumAttribute(Name="SendCommand", Value=5)]
        SendCommand = 5,

        [ProtoBuf.ProtoEnumAttribute(Name="SendFileSystemEvent", Value=6)]
        SendFileSystemEvent = 6,

        [ProtoBuf.ProtoEnumAttribute(Name="SendAutoMatchEvent", Value=7)]
        SendAutoMatchEvent = 7,

        [ProtoBuf.ProtoEnumAttribute(Name="AutoMatchUserResponse", Value=8)]
        AutoMatchUserResponse = 8,

        [ProtoBuf.ProtoEnumAttribute(Name="SendGameFriendsList", Value=9)]
        SendGameFriendsList = 9,

        [ProtoBuf.ProtoEnumAttribute(Name="SendError", Value=10)]
        SendError = 10,

        [ProtoBuf.ProtoEnumAttribute(Name="SendUserCommand", Value=11)]
        SendUserCommand = 11,

        [ProtoBuf.ProtoEnumAttribute(Name="TriggerAutoMatchEvent", Value=12)]
        TriggerAutoMatchEvent = 12,

        [ProtoBuf.ProtoEnumAttribute(Name="TriggerEvent", Value=13)]
        TriggerEvent = 13,

        [ProtoBuf.ProtoEnumAttribute(Name="TriggerEventArray", Value=14)]
        TriggerEventArray = 14,

        [ProtoBuf.ProtoEnumAttribute(Name="TriggerSingleEvent", Value=15)]
        TriggerSingleEvent = 15,

        [ProtoBuf.ProtoEnumAttribute(Name="TriggerStringEvent", Value=16)]
        TriggerStringEvent = 16,

        [ProtoBuf.ProtoEnumAttribute(Name="TriggerStringArrayEvent", Value=17)]
        TriggerStringArrayEvent = 17,

        [ProtoBuf.ProtoEnumAttribute(Name="TriggerRectEvent", Value=18)]
        TriggerRectEvent = 18,

        [ProtoBuf.ProtoEnumAttribute(Name="TriggerFloatEvent", Value=19)]
        TriggerFloatEvent = 19,

        /// <summary>
        /// This is the highest value. Giving a new member 21 or above leaves every existing number
        /// with its current meaning.
        /// </summary>
        [ProtoBuf.ProtoEnumAttribute(Name="TriggerBoolEvent", Value=20)]
        TriggerBoolEvent = 20
    }
}

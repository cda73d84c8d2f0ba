/*
 * Defines protobuf-net message contracts: classes whose public properties are mapped to fixed
 * protobuf field numbers by ProtoMember tags. Each property is backed by a private field. For
 * every scalar, the DefaultValue attribute matches the field's initializer, so the serializer can
 * skip a field still at that value, and the initializer restores it when the field is absent on
 * read. SendFileSystemEvent, SendAutoMatchEvent, SendGameFriendsList and TriggerAutoMatchEvent
 * each nest a payload class as a sub-message, and the first three pair it with a processId. Every
 * class implements IExtensible, so fields with undeclared tags survive a read-then-write round
 * trip. The missing-XML-comment warning is disabled for the whole file and restored after the
 * namespace.
 */
#pragma warning disable CS1591

namespace NorsaRex
{
	/// <summary>
	/// Register carries four optional fields under tags 1 to 4. An instance with id 0, is64bit
	/// false and both strings empty matches every DefaultValue, so it serializes to an empty
	/// payload and reads back unchanged.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"Register")]
	public class Register : global::ProtoBuf.IExtensible
	{
		/// <summary>
		/// TwosComplement writes the int as a plain varint. Small positive values stay compact; for
		/// example, 300 takes two bytes. Any negative value, such as -1, is sign-extended to 64
		/// bits and takes ten bytes.
		/// </summary>
		private int _id = default(int);
		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int id
		{
			get { return _id; }
			set { _id = value; }
		}
		/// <summary>
		/// Starts as an empty string rather than null, in step with the DefaultValue below. A value
		/// equal to the default is not written. A message without tag 2 leaves this initializer in
		/// place, so readers never see null from deserialization alone.
		/// </summary>
		private string _name = "";
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"name", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string name
		{
			get { return _name; }
			set { _name = value; }
		}
		/// <summary>
		/// false equals the default, so only true puts tag 3 on the wire.
		/// </summary>
		private bool _is64bit = default(bool);
		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"is64bit", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue(default(bool))]
		public bool is64bit
		{
			get { return _is64bit; }
			set { _is64bit = value; }
		}
		private string _gameName = "";
		[global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"gameName", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string gameName
		{
			get { return _gameName; }
			set { _gameName = value; }
		}
		/// <summary>
		/// Stores fields read under tags this class does not declare. It stays null until the
		/// serializer needs it, and its contents are written back out when the object is serialized
		/// again.
		/// </summary>
		private global::ProtoBuf.IExtension extensionObject;
		/// <summary>
		/// Delegates to protobuf-net's Extensible helper. The helper creates the store in the ref
		/// field only when createIfMissing is true; otherwise it returns the current field value,
		/// which may be null.
		/// </summary>
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
	}

	/// <summary>
	/// Pairs an int processId at tag 1 with a string message at tag 2. A processId of 0 and an
	/// empty message are both at their defaults and are omitted.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"DebugMessage")]
	public class DebugMessage : global::ProtoBuf.IExtensible
	{
		private int _processId = default(int);
		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"processId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int processId
		{
			get { return _processId; }
			set { _processId = value; }
		}
		private string _message = "";
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"message", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string message
		{
			get { return _message; }
			set { _message = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
	}

	/// <summary>
	/// Declares no members of its own, so a fresh instance serializes to zero bytes. Only unknown
	/// fields kept in the extension object can add content.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"Disconnect")]
	public class Disconnect : global::ProtoBuf.IExtensible
	{
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
	}

	/// <summary>
	/// Uses the same tags and wire types as the first two members of SendCommand. Bytes from either
	/// message therefore parse as the other. When a SendCommand payload is read as RequestEvent,
	/// the extra tag 3 lands in the extension object.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RequestEvent")]
	public class RequestEvent : global::ProtoBuf.IExtensible
	{
		private int _processId = default(int);
		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"processId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int processId
		{
			get { return _processId; }
			set { _processId = value; }
		}
		private string _command = "";
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"command", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string command
		{
			get { return _command; }
			set { _command = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
	}

	/// <summary>
	/// Same processId and command layout as RequestEvent, plus a string value at tag 3. All three
	/// members fall back to their initializers when absent.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SendCommand")]
	public class SendCommand : global::ProtoBuf.IExtensible
	{
		private int _processId = default(int);
		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"processId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int processId
		{
			get { return _processId; }
			set { _processId = value; }
		}
		private string _command = "";
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"command", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string command
		{
			get { return _command; }
			set { _command = value; }
		}
		/// <summary>
		/// The property is named value, so inside its setter the word value is the implicit setter
		/// parameter, and the assignment goes to the backing field _value.
		/// </summary>
		private string _value = "";
		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"value", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string value
		{
			get { return _value; }
			set { _value = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
	}

	/// <summary>
	/// A file-change payload holding a change kind and a full path. It travels nested under tag 2
	/// of SendFileSystemEvent rather than on its own.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"InternalFileSystemEventData")]
	public class InternalFileSystemEventData : global::ProtoBuf.IExtensible
	{
		/// <summary>
		/// The default is Created rather than a zero value. A Created change is therefore omitted
		/// on the wire and restored by this initializer. Deleted, Changed, Renamed and All are
		/// written as the varints 2, 4, 8 and 15.
		/// </summary>
		private NorsaRex.InternalFileSystemEventData.WatcherChangeTypes _ChangeType = NorsaRex.InternalFileSystemEventData.WatcherChangeTypes.Created;
		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"ChangeType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(NorsaRex.InternalFileSystemEventData.WatcherChangeTypes.Created)]
		public NorsaRex.InternalFileSystemEventData.WatcherChangeTypes ChangeType
		{
			get { return _ChangeType; }
			set { _ChangeType = value; }
		}
		private string _FullPath = "";
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"FullPath", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string FullPath
		{
			get { return _FullPath; }
			set { _FullPath = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

		/// <summary>
		/// The values are distinct powers of two, and All equals 1 + 2 + 4 + 8 = 15. The type has
		/// no Flags attribute and names no member for 0 or for partial combinations such as Created
		/// plus Deleted, which would be 3.
		/// </summary>
		[global::ProtoBuf.ProtoContract(Name=@"WatcherChangeTypes")]
		public enum WatcherChangeTypes
		{
			
			/// <summary>
			/// ProtoEnum's Value fixes the number written for each member. The wire form depends on
			/// these numbers, not on declaration order.
			/// </summary>
			[global::ProtoBuf.ProtoEnum(Name=@"Created", Value=1)]
			Created = 1,
			
			[global::ProtoBuf.ProtoEnum(Name=@"Deleted", Value=2)]
			Deleted = 2,
			
			[global::ProtoBuf.ProtoEnum(Name=@"Changed", Value=4)]
			Changed = 4,
			
			[global::ProtoBuf.ProtoEnum(Name=@"Renamed", Value=8)]
			Renamed = 8,
			
			[global::ProtoBuf.ProtoEnum(Name=@"All", Value=15)]
			All = 15
		}
	}

	/// <summary>
	/// Wraps one InternalFileSystemEventData together with the processId it belongs to. The payload
	/// is written as a length-prefixed sub-message under tag 2.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SendFileSystemEvent")]
	public class SendFileSystemEvent : global::ProtoBuf.IExtensible
	{
		private int _processId = default(int);
		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"processId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int processId
		{
			get { return _processId; }
			set { _processId = value; }
		}
		/// <summary>
		/// Defaults to null, and a null arg is not written. A message received without tag 2 yields
		/// a null arg, which readers must check before touching ChangeType or FullPath.
		/// </summary>
		private NorsaRex.InternalFileSystemEventData _arg = null;
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"arg", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue(null)]
		public NorsaRex.InternalFileSystemEventData arg
		{
			get { return _arg; }
			set { _arg = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
	}

	/// <summary>
	/// Payload nested in SendAutoMatchEvent. GameID and PlayerCount are ints and Hash is a long,
	/// all varint-encoded. OriginalString is a plain string at tag 3.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"AutoMatchArgs")]
	public class AutoMatchArgs : global::ProtoBuf.IExtensible
	{
		private int _GameID = default(int);
		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"GameID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int GameID
		{
			get { return _GameID; }
			set { _GameID = value; }
		}
		/// <summary>
		/// A long keeps all 64 bits. A negative value costs ten varint bytes, the same as a
		/// negative int, because TwosComplement sign-extends both to 64 bits before encoding.
		/// </summary>
		private long _Hash = default(long);
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"Hash", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(long))]
		public long Hash
		{
			get { return _Hash; }
			set { _Hash = value; }
		}
		private string _OriginalString = "";
		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"OriginalString", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string OriginalString
		{
			get { return _OriginalString; }
			set { _OriginalString = value; }
		}
		private int _PlayerCount = default(int);
		[global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"PlayerCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int PlayerCount
		{
			get { return _PlayerCount; }
			set { _PlayerCount = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
	}

	/// <summary>
	/// Same wrapper shape as SendFileSystemEvent: processId at tag 1 and a nested payload at tag 2,
	/// here an AutoMatchArgs.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SendAutoMatchEvent")]
	public class SendAutoMatchEvent : global::ProtoBuf.IExtensible
	{
		private int _processId = default(int);
		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"processId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int processId
		{
			get { return _processId; }
			set { _processId = value; }
		}
		/// <summary>
		/// Null by default and skipped when null, so a missing tag 2 leaves arg null on the
		/// receiving side.
		/// </summary>
		private NorsaRex.AutoMatchArgs _arg = null;
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"arg", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue(null)]
		public NorsaRex.AutoMatchArgs arg
		{
			get { return _arg; }
			set { _arg = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
	}

	/// <summary>
	/// Declaration order differs from tag order. userChoice is declared first but carries tag 3,
	/// after processId at tag 1 and gameId at tag 2. Only the tag numbers decide how the bytes are
	/// laid out and matched.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"AutoMatchUserResponse")]
	public class AutoMatchUserResponse : global::ProtoBuf.IExtensible
	{
		/// <summary>
		/// Join (1) is the default. A response choosing Join sends no tag 3, and a reader finding
		/// no tag 3 sees Join. Create, Cancel and CancelForever go out as 2, 3 and 4.
		/// </summary>
		private NorsaRex.AutoMatchUserResponse.AutoMatchResponseChoice _userChoice = NorsaRex.AutoMatchUserResponse.AutoMatchResponseChoice.Join;
		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"userChoice", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(NorsaRex.AutoMatchUserResponse.AutoMatchResponseChoice.Join)]
		public NorsaRex.AutoMatchUserResponse.AutoMatchResponseChoice userChoice
		{
			get { return _userChoice; }
			set { _userChoice = value; }
		}
		private int _processId = default(int);
		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"processId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int processId
		{
			get { return _processId; }
			set { _processId = value; }
		}
		/// <summary>
		/// gameId is a long here, while AutoMatchArgs.GameID and SendGameFriendsList.gameId are
		/// ints. Because all three use varints, a non-negative number encodes to identical bytes in
		/// either width; for example, 42 is the single byte 42.
		/// </summary>
		private long _gameId = default(long);
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"gameId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(long))]
		public long gameId
		{
			get { return _gameId; }
			set { _gameId = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

		/// <summary>
		/// No member has the value 0, so default(AutoMatchResponseChoice) is not a named choice.
		/// The field initializer supplies Join instead.
		/// </summary>
		[global::ProtoBuf.ProtoContract(Name=@"AutoMatchResponseChoice")]
		public enum AutoMatchResponseChoice
		{
			
			[global::ProtoBuf.ProtoEnum(Name=@"Join", Value=1)]
			Join = 1,
			
			[global::ProtoBuf.ProtoEnum(Name=@"Create", Value=2)]
			Create = 2,
			
			[global::ProtoBuf.ProtoEnum(Name=@"Cancel", Value=3)]
			Cancel = 3,
			
			[global::ProtoBuf.ProtoEnum(Name=@"CancelForever", Value=4)]
			CancelForever = 4
		}
	}

	/// <summary>
	/// One friend entry, with SearchTerm, Name and ID as strings under tags 1 to 3 and a repeated
	/// Groups list under tag 4. Entries are collected in GameFriendsList.Friends.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"GameFriend")]
	public class GameFriend : global::ProtoBuf.IExtensible
	{
		private string _SearchTerm = "";
		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"SearchTerm", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string SearchTerm
		{
			get { return _SearchTerm; }
			set { _SearchTerm = value; }
		}
		private string _Name = "";
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"Name", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		private string _ID = "";
		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"ID", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string ID
		{
			get { return _ID; }
			set { _ID = value; }
		}
		/// <summary>
		/// The list is created once and exposed without a setter. Callers fill it with Add, and
		/// deserialization appends each decoded string to this same instance. An empty list writes
		/// nothing and reads back as empty, not null.
		/// </summary>
		private readonly global::System.Collections.Generic.List<string> _Groups = new global::System.Collections.Generic.List<string>();
		/// <summary>
		/// No IsRequired or DefaultValue applies to a repeated member. Each element is written as
		/// its own tag-4 entry in list order, and duplicates are kept as separate entries.
		/// </summary>
		[global::ProtoBuf.ProtoMember(4, Name=@"Groups", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public global::System.Collections.Generic.List<string> Groups
		{
			get { return _Groups; }
		}

		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
	}

	/// <summary>
	/// Five current-identity strings under tags 1 to 5, followed by a repeated Friends list at tag
	/// 6. It is carried inside SendGameFriendsList as tag 3.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"GameFriendsList")]
	public class GameFriendsList : global::ProtoBuf.IExtensible
	{
		private string _CurrentIdentitySearchTerm = "";
		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"CurrentIdentitySearchTerm", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string CurrentIdentitySearchTerm
		{
			get { return _CurrentIdentitySearchTerm; }
			set { _CurrentIdentitySearchTerm = value; }
		}
		private string _CurrentIdentityName = "";
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"CurrentIdentityName", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string CurrentIdentityName
		{
			get { return _CurrentIdentityName; }
			set { _CurrentIdentityName = value; }
		}
		private string _CurrentIdentityAvatar = "";
		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"CurrentIdentityAvatar", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string CurrentIdentityAvatar
		{
			get { return _CurrentIdentityAvatar; }
			set { _CurrentIdentityAvatar = value; }
		}
		private string _CurrentIdentityRegion = "";
		[global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"CurrentIdentityRegion", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string CurrentIdentityRegion
		{
			get { return _CurrentIdentityRegion; }
			set { _CurrentIdentityRegion = value; }
		}
		private string _CurrentIdentityServer = "";
		[global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"CurrentIdentityServer", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string CurrentIdentityServer
		{
			get { return _CurrentIdentityServer; }
			set { _CurrentIdentityServer = value; }
		}
		/// <summary>
		/// Each GameFriend is written as its own length-prefixed tag-6 sub-message. Merging further
		/// bytes into an existing instance adds friends to this list rather than replacing it.
		/// </summary>
		private readonly global::System.Collections.Generic.List<NorsaRex.GameFriend> _Friends = new global::System.Collections.Generic.List<NorsaRex.GameFriend>();
		[global::ProtoBuf.ProtoMember(6, Name=@"Friends", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public global::System.Collections.Generic.List<NorsaRex.GameFriend> Friends
		{
			get { return _Friends; }
		}

		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
	}

	/// <summary>
	/// Carries processId and an int gameId as varints at tags 1 and 2, plus the nested
	/// GameFriendsList at tag 3.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SendGameFriendsList")]
	public class SendGameFriendsList : global::ProtoBuf.IExtensible
	{
		private int _processId = default(int);
		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"processId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int processId
		{
			get { return _processId; }
			set { _processId = value; }
		}
		private int _gameId = default(int);
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"gameId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int gameId
		{
			get { return _gameId; }
			set { _gameId = value; }
		}
		/// <summary>
		/// Null unless set, and not written while null, so consumers must handle a missing friends
		/// list.
		/// </summary>
		private NorsaRex.GameFriendsList _friendsList = null;
		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"friendsList", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue(null)]
		public NorsaRex.GameFriendsList friendsList
		{
			get { return _friendsList; }
			set { _friendsList = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
	}

	/// <summary>
	/// processId is declared first but uses tag 3, while errorType and message use tags 1 and 2.
	/// DebugMessage also has a string message at tag 2, but its tag 1 is an int varint, so the two
	/// layouts do not line up.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SendError")]
	public class SendError : global::ProtoBuf.IExtensible
	{
		private int _processId = default(int);
		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"processId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int processId
		{
			get { return _processId; }
			set { _processId = value; }
		}
		private string _errorType = "";
		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"errorType", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string errorType
		{
			get { return _errorType; }
			set { _errorType = value; }
		}
		private string _message = "";
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"message", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string message
		{
			get { return _message; }
			set { _message = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
	}

	/// <summary>
	/// Shares processId at tag 1 and command at tag 2 with SendCommand. Tag 3 here is an int
	/// userId, and value sits at tag 4, so the two messages differ from the third field on.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"SendUserCommand")]
	public class SendUserCommand : global::ProtoBuf.IExtensible
	{
		private int _processId = default(int);
		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"processId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int processId
		{
			get { return _processId; }
			set { _processId = value; }
		}
		private string _command = "";
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"command", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string command
		{
			get { return _command; }
			set { _command = value; }
		}
		/// <summary>
		/// A varint int at tag 3, where SendCommand places a length-prefixed string. A value of 0
		/// is omitted.
		/// </summary>
		private int _userId = default(int);
		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"userId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int userId
		{
			get { return _userId; }
			set { _userId = value; }
		}
		/// <summary>
		/// As in SendCommand, the setter's value keyword is the parameter, and it is stored into
		/// _value.
		/// </summary>
		private string _value = "";
		[global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"value", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string value
		{
			get { return _value; }
			set { _value = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
	}

	/// <summary>
	/// Payload nested in TriggerAutoMatchEvent: a SessionID string, a PlayerCount, two flags, and a
	/// repeated CheckInList between them.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"AutoMatchData")]
	public class AutoMatchData : global::ProtoBuf.IExtensible
	{
		private string _SessionID = "";
		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"SessionID", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string SessionID
		{
			get { return _SessionID; }
			set { _SessionID = value; }
		}
		private int _PlayerCount = default(int);
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"PlayerCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int PlayerCount
		{
			get { return _PlayerCount; }
			set { _PlayerCount = value; }
		}
		private bool _ShowUnmatched = default(bool);
		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"ShowUnmatched", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue(default(bool))]
		public bool ShowUnmatched
		{
			get { return _ShowUnmatched; }
			set { _ShowUnmatched = value; }
		}
		/// <summary>
		/// Repeated strings at tag 4, getter-only like GameFriend.Groups. Callers add entries,
		/// decoding appends to the existing list, and an empty list writes nothing.
		/// </summary>
		private readonly global::System.Collections.Generic.List<string> _CheckInList = new global::System.Collections.Generic.List<string>();
		[global::ProtoBuf.ProtoMember(4, Name=@"CheckInList", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public global::System.Collections.Generic.List<string> CheckInList
		{
			get { return _CheckInList; }
		}

		/// <summary>
		/// Tag 5 follows the list. Like ShowUnmatched, it is only written when true.
		/// </summary>
		private bool _IsAutomatched = default(bool);
		[global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"IsAutomatched", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue(default(bool))]
		public bool IsAutomatched
		{
			get { return _IsAutomatched; }
			set { _IsAutomatched = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
	}

	/// <summary>
	/// Unlike the other wrappers, this one has no processId. It pairs an eventName string at tag 1
	/// with an AutoMatchData payload at tag 2, which stays null when tag 2 is absent.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"TriggerAutoMatchEvent")]
	public class TriggerAutoMatchEvent : global::ProtoBuf.IExtensible
	{
		private string _eventName = "";
		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"eventName", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string eventName
		{
			get { return _eventName; }
			set { _eventName = value; }
		}
		private NorsaRex.AutoMatchData _arg = null;
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"arg", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue(null)]
		public NorsaRex.AutoMatchData arg
		{
			get { return _arg; }
			set { _arg = value; }
		}
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
	}

	/// <summary>
	/// Per-user state in eight fields: an int Id, four strings, two flags and a float Volume. All
	/// are optional and omitted at their defaults.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"VoiceUserEventData")]
	public class VoiceUserEventData : global::ProtoBuf.IExtensible
	{
		private int _Id = default(int);
		[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"Id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(int))]
		public int Id
		{
			get { return _Id; }
			set { _Id = value; }
		}
		private string _DisplayName = "";
		[global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"DisplayName", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string DisplayName
		{
			get { return _DisplayName; }
			set { _DisplayName = value; }
		}
		private string _AvatarUrl = "";
		[global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"AvatarUrl", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string AvatarUrl
		{
			get { return _AvatarUrl; }
			set { _AvatarUrl = value; }
		}
		private string _InGameName = "";
		[global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"InGameName", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string InGameName
		{
			get { return _InGameName; }
			set { _InGameName = value; }
		}
		private string _InGameRegion = "";
		[global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"InGameRegion", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue("")]
		public string InGameRegion
		{
			get { return _InGameRegion; }
			set { _InGameRegion = value; }
		}
		/// <summary>
		/// A value of false is the default and sends nothing. When true, this flag and IsTalking
		/// each add a tag byte and a one-byte varint.
		/// </summary>
		private bool _IsMuted = default(bool);
		[global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"IsMuted", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue(default(bool))]
		public bool IsMuted
		{
			get { return _IsMuted; }
			set { _IsMuted = value; }
		}
		private bool _IsTalking = default(bool);
		[global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"IsTalking", DataFormat = global::ProtoBuf.DataFormat.Default)]
		[global::System.ComponentModel.DefaultValue(default(bool))]
		public bool IsTalking
		{
			get { return _IsTalking; }
			set { _IsTalking = value; }
		}
		/// <summary>
		/// FixedSize writes the float as a 4-byte little-endian fixed32 rather than a varint. Any
		/// non-zero volume therefore costs exactly four bytes after its tag, and 0.0f matches the
		/// default and is skipped.
		/// </summary>
		private float _Volume = default(float);
		[global::ProtoBuf.ProtoMember(8, IsRequired = false, Name=@"Volume", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
		[global::System.ComponentModel.DefaultValue(default(float))]
		public float Volume
		{
			get { return _Volume; }
			set { _Volume = value; }
		}
		/// <summary>
		/// Same unknown-field store as the other classes. Tags beyond 8 that a reader of this class
		/// does not know are kept here and written back out.
		/// </summary>
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
	}

}

#pragma warning restore CS1591

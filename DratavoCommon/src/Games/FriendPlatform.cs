namespace Dratavo.Friends.Enums
{
	/// <summary>Where a friend or game identity comes from.</summary>
	public enum FriendPlatform
	{
		None,
		Native
	}
}

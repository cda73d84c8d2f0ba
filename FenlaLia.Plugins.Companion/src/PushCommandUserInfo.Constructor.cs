/*
 * Gives the partial class PushCommandUserInfo a public parameterless constructor that sets
 * nothing.
 */
namespace FenlaLia.Plugins.Companion
{
	[System.Reflection.Obfuscation]
	public partial class PushCommandUserInfo
	{
		public PushCommandUserInfo()
		{
		}
	}
}

namespace FenlaLia.Plugins.Companion
{
	[System.Reflection.Obfuscation]
	public class PushCommandUserInfo
	{
		public int ID { get; set; }

		public string Name { get; set; }

		public PushCommandUserInfo()
		{
		}
	}
}

using System.IO;

namespace Dratavo.Common.IO
{
	public static class FileEx
	{
		/// <summary>Reads a whole text file that another program (a running game) may hold open for writing.</summary>
		public static string ReadAllText(string path)
		{
			using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
			using (StreamReader reader = new StreamReader(stream))
				return reader.ReadToEnd();
		}
	}
}

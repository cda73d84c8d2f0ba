using System;
using System.IO;

namespace Dratavo.Common.Extensions
{
	public static class PathExtensions
	{
		/// <summary>Walks up from the folder to the first one with the given name and returns the folder holding it; null when there is none.</summary>
		public static DirectoryInfo GetParentOf(this DirectoryInfo directory, string name)
		{
			for (DirectoryInfo current = directory; current != null; current = current.Parent)
			{
				if (current.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
					return current.Parent;
			}
			return null;
		}

		/// <summary>The path with a directory separator at its end.</summary>
		public static string PathWithDirectorySeparator(this string path)
		{
			if (path.EndsWith(Path.DirectorySeparatorChar.ToString()) || path.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
				return path;
			return path + Path.DirectorySeparatorChar;
		}
	}
}

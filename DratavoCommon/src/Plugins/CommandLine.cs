using System.Linq;

namespace Dratavo.Common.Extensions
{
	public static class CommandLine
	{
		/// <summary>Joins the arguments into one command line: null arguments are skipped, those with spaces are quoted.</summary>
		public static string Build(this string[] args)
		{
			return string.Join(" ", args.Where(a => a != null).Select(a => a.Contains(" ") ? "\"" + a + "\"" : a));
		}
	}
}

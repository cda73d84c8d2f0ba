/* Stand-in of the hidden string table that the game behaviours' build reads its file, folder and registry names from (compiled into Dratavo.Companion.Games).
 * The table is not in this repository: nothing is decoded, each call gives a placeholder naming the string's id, so what reads these names finds nothing. */
internal static class StringResources
{
	internal static class Decoder
	{
		internal static string GetString(int id)
		{
			return "hidden-string-" + id;
		}
	}
}

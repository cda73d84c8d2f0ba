/*
 * Stand-in for the obfuscated string decoder the shipped build carries. It decodes nothing: each
 * call returns a placeholder naming the string's id.
 */
namespace Bom6wduFMbvfxqeqs9
{
	internal static class P3rujkiV8mRMEcZPw3
	{
		internal static string kltJBcCeLv(int id)
		{
			return "[EvtaZa string " + id + "]";
		}
	}
}

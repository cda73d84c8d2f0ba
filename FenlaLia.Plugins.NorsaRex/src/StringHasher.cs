namespace FenlaLia.Plugins.NorsaRex
{
    /// <summary>
    /// The hash the compiler gives a string switch: FNV-1a over the string's UTF-16 chars.
    /// </summary>
    internal static class StringHasher
    {
        public static uint ComputeStringHash(string s)
        {
            uint hash = 0;
            if (s != null)
            {
                hash = 2166136261u;
                for (int i = 0; i < s.Length; i++)
                {
                    hash = (s[i] ^ hash) * 16777619u;
                }
            }
            return hash;
        }
    }
}

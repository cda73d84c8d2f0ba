using System.Text;

namespace Dratavo.MurmurHash
{
	/// <summary>The 32-bit MurmurHash2 (Austin Appleby): every contract's message type is the hash of its name.</summary>
	public static class MurmurHash2
	{
		private const uint M = 0x5bd1e995;
		private const int R = 24;

		public static uint GetHashCode(ref byte[] data, int length, uint seed)
		{
			uint h = seed ^ (uint)length;
			int i = 0;

			for (; length >= 4; i += 4, length -= 4)
			{
				uint k = (uint)(data[i] | data[i + 1] << 8 | data[i + 2] << 16 | data[i + 3] << 24);
				k *= M;
				k ^= k >> R;
				k *= M;
				h *= M;
				h ^= k;
			}

			switch (length)
			{
				case 3: h ^= (uint)data[i + 2] << 16; goto case 2;
				case 2: h ^= (uint)data[i + 1] << 8; goto case 1;
				case 1: h ^= data[i]; h *= M; break;
			}

			h ^= h >> 13;
			h *= M;
			h ^= h >> 15;
			return h;
		}
	}
}

namespace Dratavo.Hashing
{
	public static class MurmurHash2
	{
		/// <summary>MurmurHash2 (seed 1, as the contracts use it) of the string's UTF-8 bytes; ignoreCase hashes its lower-case form.</summary>
		public static long ComputeHash(string value, bool ignoreCase)
		{
			var bytes = Encoding.UTF8.GetBytes(ignoreCase ? value.ToLowerInvariant() : value);
			return Dratavo.MurmurHash.MurmurHash2.GetHashCode(ref bytes, bytes.Length, 1);
		}
	}
}

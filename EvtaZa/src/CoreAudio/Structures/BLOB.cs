/*
 * Pairs a byte length with a pointer to unmanaged data.
 */
using System;

namespace EvtaZa.CoreAudio.Structures
{
	public struct BLOB
	{
		public int Length;
		public IntPtr Data;

		private void Clear()
		{
			Length = 0;
			Data = IntPtr.Zero;
		}
	}
}

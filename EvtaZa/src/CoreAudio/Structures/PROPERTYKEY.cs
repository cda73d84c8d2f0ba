/*
 * Pairs a format GUID with a property id to identify one property.
 */
using System;

namespace EvtaZa.CoreAudio.Structures
{
	public struct PROPERTYKEY
	{
		public Guid fmtid;
		public int pid;

		public PROPERTYKEY(Guid gid, int id)
		{
			fmtid = gid;
			pid = id;
		}
	}
}

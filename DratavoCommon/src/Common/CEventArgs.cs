using System;

namespace Dratavo.Common
{
	/// <summary>Event data carrying one value.</summary>
	public class CEventArgs<T> : EventArgs
	{
		public CEventArgs(T value)
		{
			Value = value;
		}

		public T Value { get; private set; }
	}

	/// <summary>Event data carrying two values.</summary>
	public class CEventArgs<T1, T2> : EventArgs
	{
		public CEventArgs(T1 value, T2 value2)
		{
			Value = value;
			Value2 = value2;
		}

		public T1 Value { get; private set; }

		public T2 Value2 { get; private set; }
	}
}

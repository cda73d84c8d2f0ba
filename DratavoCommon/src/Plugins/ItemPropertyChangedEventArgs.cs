using System.Collections.Specialized;

namespace Dratavo.Common.Base
{
	/// <summary>A collection change that tells that a property of one of its items (Sender) changed.</summary>
	public class ItemPropertyChangedEventArgs : NotifyCollectionChangedEventArgs
	{
		public ItemPropertyChangedEventArgs(object sender, string propertyName)
			: base(NotifyCollectionChangedAction.Reset)
		{
			Sender = sender;
			PropertyName = propertyName;
		}

		public object Sender { get; private set; }

		public string PropertyName { get; private set; }
	}
}

/* Stand-in of the client program's observable list (Dratavo.exe): a collection that also tells when a property of one of its items changes. */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Dratavo.Common.Base;

namespace Dratavo.Radium.Collections
{
	public class ObservableList<T> : ObservableCollection<T> where T : class, INotifyPropertyChanged
	{
		public T Find(Predicate<T> match)
		{
			lock (this)
				return Items.FirstOrDefault(i => match(i));
		}

		protected override void InsertItem(int index, T item)
		{
			item.PropertyChanged += OnItemPropertyChanged;
			base.InsertItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			this[index].PropertyChanged -= OnItemPropertyChanged;
			base.RemoveItem(index);
		}

		protected override void ClearItems()
		{
			foreach (var item in Items)
				item.PropertyChanged -= OnItemPropertyChanged;
			base.ClearItems();
		}

		void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnCollectionChanged(new ItemPropertyChangedEventArgs(sender, e.PropertyName));
		}
	}
}

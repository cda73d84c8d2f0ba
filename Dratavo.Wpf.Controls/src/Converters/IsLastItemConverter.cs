/*
 * Reports whether a container is the last item of its owning ItemsControl by comparing its
 * generator index with Items.Count minus one; reversal comes from the base class.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dratavo.Wpf.Controls.Converters {
	public class IsLastItemConverter : BoolValueConverter<DependencyObject> {
		public IsLastItemConverter() : base(IsLastItemInItemsControl) {
		}

		public static bool IsLastItemInItemsControl(DependencyObject item) {
			// Null items and elements not hosted by an ItemsControl report false.
			if(item == null) return false;

			ItemsControl parent = ItemsControl.ItemsControlFromItemContainer(item);
			if(parent == null || parent.ItemContainerGenerator == null) {
				return false;
			}
			int itemIndex = parent.ItemContainerGenerator.IndexFromContainer(item);
			return itemIndex == parent.Items.Count - 1;
		}
	}
}

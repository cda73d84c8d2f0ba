/*
 * Reports whether a container is the first item of its ItemsControl, using the shared
 * bool-converter base so IsReversed applies.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dratavo.Wpf.Controls.Converters {
	public class IsFirstItemConverter : BoolValueConverter<DependencyObject> {
		public IsFirstItemConverter() : base(IsFirstItemInItemsControl) {
		}

		public static bool IsFirstItemInItemsControl(DependencyObject item) {
			if(item == null) return false;

			ItemsControl parent = ItemsControl.ItemsControlFromItemContainer(item);
			if(parent == null || parent.ItemContainerGenerator == null) {
				return false;
			}
			// IndexFromContainer gives -1 for an element that is not a container of this control,
			// so such items report false.
			int itemIndex = parent.ItemContainerGenerator.IndexFromContainer(item);
			return itemIndex == 0;
		}
	}
}

using System.Windows;
using System.Windows.Controls;

namespace Dratavo.Wpf.Controls.Converters {
	public class IsFirstItemConverter : BoolValueConverter<DependencyObject> {
		public IsFirstItemConverter() : base(IsLastItemInItemsControl) {
		}

		public static bool IsLastItemInItemsControl(DependencyObject item) {
			if(item == null) return false;

			ItemsControl parent = ItemsControl.ItemsControlFromItemContainer(item);
			if(parent == null || parent.ItemContainerGenerator == null) {
				return false;
			}
			int charmIndex = parent.ItemContainerGenerator.IndexFromContainer(item);
			return charmIndex == 0;
		}
	}
}

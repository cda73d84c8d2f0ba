using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dratavo.Wpf.Controls.Converters {
	/// <summary>
	/// Places PopupEx's caret: values are [caret margin (Thickness), caret width, caret height,
	/// horizontal factor (int), placement, vertical factor (int)]; the caret margin is moved by
	/// its own width and height times the two factors.
	/// </summary>
	public class MarginApplicatorConverter : IMultiValueConverter {
		public static readonly MarginApplicatorConverter Singleton = new MarginApplicatorConverter();

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
			if(values == null || values.Length < 6 || !(values[0] is Thickness)) {
				return default(Thickness);
			}
			Thickness margin = (Thickness)values[0];
			double width = values[1] is double ? (double)values[1] : 0;
			double height = values[2] is double ? (double)values[2] : 0;
			int horizontal = values[3] is int ? (int)values[3] : 0;
			int vertical = values[5] is int ? (int)values[5] : 0;
			return new Thickness(margin.Left + horizontal * width, margin.Top + vertical * height, margin.Right, margin.Bottom);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}

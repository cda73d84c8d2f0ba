/*
 * Maps a number to a bool that is true when the number lies strictly between Minimum and Maximum,
 * with IsReversed flipping it. The static IsVisible does the work, so other code can call it
 * directly.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Dratavo.Wpf.Controls.Converters {
	[ValueConversion(typeof(double), typeof(bool))]
	public class DoubleToBoolConverter : IValueConverter {
		public DoubleToBoolConverter() {
			// Minimum stays 0, so by default only positive values below double.MaxValue give true.
			Maximum = double.MaxValue;
		}

		public bool IsReversed { get; set; }
		public double Minimum { get; set; }
		public double Maximum { get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return IsVisible(value, IsReversed, Minimum, Maximum);
		}

		public static bool IsVisible(object value, bool isReversed, double minimum, double maximum) {
			if(value == null) {
				// Null gives false, or true when reversed; a non-null value must be a boxed double
				// for the cast below.
				return isReversed;
			}
			double number = (double)value;
			bool result = number > minimum && number < maximum;
			if(isReversed == true) {
				return !result;
			}else {
				return result;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}

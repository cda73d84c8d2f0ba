/*
 * Two converters test the bound string for equality with the converter parameter, one returning a
 * bool and one a Visibility. Each has IsReversed to invert the test.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Dratavo.Wpf.Controls.Converters {
	public class StringToBoolConverter : ValueConverter<string, bool, string> {
		public bool IsReversed { get; set; }
		public bool UseHidden { get; set; }

		protected override bool Convert(string value, Type targetType, string parameter, CultureInfo culture) {
			// String == is ordinal and case-sensitive, and a null value matches a null parameter.
			bool result = value == parameter;
			if(IsReversed == true) result = !result;

			return result;
		}

		protected override string ConvertBack(bool value, Type targetType, string parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
	}

	public class StringToVisibilityConverter : ValueConverter<string, Visibility, string> {
		public bool IsReversed { get; set; }
		public bool UseHidden { get; set; }

		protected override Visibility Convert(string value, Type targetType, string parameter, CultureInfo culture) {
			bool result = value == parameter;
			if(IsReversed == true) result = !result;

			if(result == true) {
				return Visibility.Visible;
			}else if(UseHidden == false) {
				return Visibility.Collapsed;
			}else {
				return Visibility.Hidden;
			}
		}

		protected override string ConvertBack(Visibility value, Type targetType, string parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}

/*
 * Uses the same scaling as the double version but takes int input, multiplying each side of
 * ThicknessUnit by the bound value.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Dratavo.Wpf.Controls.Converters {
	[ValueConversion(typeof(int), typeof(Thickness))]
	public class IntToThicknessConverter : ValueConverter<int, Thickness> {
		public Thickness ThicknessUnit { get; set; }

		protected override Thickness Convert(int value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			// Example: ThicknessUnit 0,4,0,4 and value 3 give 0,12,0,12; a negative value gives
			// negative sides.
			return new Thickness(ThicknessUnit.Left * value, ThicknessUnit.Top * value, ThicknessUnit.Right * value, ThicknessUnit.Bottom * value);
		}

		protected override int ConvertBack(Thickness value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}

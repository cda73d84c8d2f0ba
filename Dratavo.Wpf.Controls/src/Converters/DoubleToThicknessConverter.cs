/*
 * Scales each side of ThicknessUnit by a bound double to produce a Thickness; conversion is
 * one-way.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Dratavo.Wpf.Controls.Converters {
	[ValueConversion(typeof(double), typeof(Thickness))]
	public class DoubleToThicknessConverter : ValueConverter<double, Thickness> {
		public Thickness ThicknessUnit { get; set; }

		protected override Thickness Convert(double value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			// Example: ThicknessUnit 10,0,0,0 and value 2.5 give a left side of 25, with the other
			// sides 0.
			return new Thickness(ThicknessUnit.Left * value, ThicknessUnit.Top * value, ThicknessUnit.Right * value, ThicknessUnit.Bottom * value);
		}

		protected override double ConvertBack(Thickness value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}

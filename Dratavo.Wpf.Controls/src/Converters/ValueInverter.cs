/*
 * Negates a bound double and adds an optional offset parsed from the converter parameter.
 */
using System;
using System.Globalization;

namespace Dratavo.Wpf.Controls.Converters {
	public class ValueInverter : ValueConverter<double, double, string> {
		protected override double Convert(double value, Type targetType, string parameter, CultureInfo culture) {
			double offset = 0;
			// The parameter is parsed with invariant culture: value 30 with "100" gives 70, and a
			// missing or unparseable parameter gives -30.
			if(double.TryParse(parameter, NumberStyles.Float, CultureInfo.InvariantCulture, out offset) == true) {
				return -value + offset;
			}else {
				return -value;
			}
		}

		protected override double ConvertBack(double value, Type targetType, string parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}

/*
 * Shortens large numbers to one decimal with a K, M or B suffix and shows numbers below 10000 in
 * full with group separators.
 */
using System;
using System.Windows.Data;
using Dratavo.Logging;
using System.Globalization;

namespace Dratavo.Wpf.Controls.Converters {
	[ValueConversion(typeof(long), typeof(string))]
	public class NumericAbbreviationConverter : IValueConverter {
		#region Private Enums
		private enum ThousandsUnits {
			N = 1,
			K = 2,
			M = 3,
			B = 4,
		}
		#endregion

		#region IValueConverter Members
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			try {
				// The value is parsed from its string form in the current culture; null or
				// unparseable input ends in the catch and yields NaN.
				double number = double.Parse(value.ToString());
				if(number < 10000) {
					return string.Format("{0:n0}", value);
				}else {
					int exponent = 0;
					object s = value;

					// Each pass divides by 1000: 12345 stops at 12.345 with exponent 1 and formats
					// as 12.3K, while 2500000000 gives 2.5B.
					for(exponent = 0; number >= 1000; number /= 1000) {
						s = number / 1000;
						++exponent;
					}

					return string.Format("{0:0.#}{1}", s, (ThousandsUnits)(exponent + 1));
				}
			}catch {
				return "NaN";
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
		#endregion
	}
}

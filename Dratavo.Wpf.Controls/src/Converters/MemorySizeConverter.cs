/*
 * Formats a count as readable memory-size text. The input's unit comes from a MemorySizeUnit
 * parameter, with MegaBytes used when the parameter is absent. The value is then divided by 1024
 * until it drops below 1024.
 */
using System;
using System.Windows.Data;
using Dratavo.Logging;
using System.Globalization;

namespace Dratavo.Wpf.Controls.Converters {
	[ValueConversion(typeof(long), typeof(string))]
	public class MemorySizeConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			try {
				MemorySizeUnit paramUnit = (parameter is MemorySizeUnit) ? (MemorySizeUnit)parameter : MemorySizeUnit.MegaBytes;

				long unit = System.Convert.ToInt64(value);
				int paramMultiplierExponent = (int)paramUnit - 1;
				// An enum value n multiplies the input by 1024 to the power n-1, so the loop
				// starts from the value expressed in the unit with enum value 1.
				double unitSize = (unit * Math.Pow(1024, paramMultiplierExponent));

				double s = unitSize;
				int exponent = 0;
				for(exponent = 0; unitSize >= 1024; unitSize /= 1024) {
					s = unitSize / 1024;
					++exponent;
				}
				// Example: 1536 in the unit with value 1 leaves s at 1.5 after one division and is
				// labelled with the unit of value 2.
				return string.Format("{0:0.##} {1}",
					s, (MemorySizeUnit)(exponent + 1));
			}catch(Exception ex) {
				Logger.Error(ex, "Error in memory size conversion");
				// Any failure, such as a value Convert.ToInt64 rejects, is logged and shown as
				// NaN.
				return "NaN";
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}

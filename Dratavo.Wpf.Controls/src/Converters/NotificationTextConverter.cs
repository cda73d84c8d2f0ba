/*
 * Caps a count for display: values up to 999 print as they are, and larger ones print as "999+".
 */
using System;
using System.Globalization;

namespace Dratavo.Wpf.Controls.Converters {
	public class NotificationTextConverter : ValueConverter<int, string, string> {
		#region ValueConverter Members
		protected override string Convert(int value, Type targetType, string parameter, System.Globalization.CultureInfo culture) {
			// Negative values fall into this branch and print with their sign.
			if(value <= 999) {
				return value.ToString();
			}else {
				return "999+";
			}
		}

		protected override int ConvertBack(string value, Type targetType, string parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
		#endregion
	}
}

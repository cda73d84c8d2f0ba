/*
 * Picks one of two strings packed into the converter parameter as "trueText|falseText" according
 * to a bool, optionally flipping the bool first.
 */
using System;
using System.Globalization;

namespace Dratavo.Wpf.Controls.Converters {
	public class BoolToEitherStringConverter : ValueConverter<bool, string, string> {
		public BoolToEitherStringConverter() {
		}

		public BoolToEitherStringConverter(bool isReversed) {
			IsReversed = isReversed;
		}

		#region Properties
		public bool IsReversed { get; set; }
		#endregion

		#region ValueConverter Members
		protected override string Convert(bool value, Type targetType, string parameter, CultureInfo culture) {
			if(string.IsNullOrWhiteSpace(parameter)) {
				return null;
			}
			if(IsReversed == true) {
				value = !value;
			}

			// Example: parameter "On|Off" gives "On" for true and "Off" for false, and IsReversed
			// swaps them. A parameter without '|' gives its whole text for true and null for
			// false.
			string[] parts = parameter.Split('|');
			if(value == true) {
				return parts[0];
			}else if(parts.Length >= 2) {
				return parts[1];
			}else {
				return null;
			}
		}

		protected override bool ConvertBack(string value, Type targetType, string parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
		#endregion
	}
}

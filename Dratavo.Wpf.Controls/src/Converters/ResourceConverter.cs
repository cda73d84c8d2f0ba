/*
 * Looks up an application-level resource whose key is the bound string, returning null for an
 * empty key or a failed lookup.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Dratavo.Wpf.Controls.Converters {
	public class ResourceConverter : ValueConverter<string, object, string> {
		protected override object Convert(string value, Type targetType, string parameter, CultureInfo culture) {
			try {
				if(string.IsNullOrEmpty(value) == true) {
					return null;
				}else {
					// Requires Application.Current; lookup errors are logged and fall through to
					// the final null.
					return Application.Current.Resources[value];
				}
			}catch(Exception ex) {
				Logging.Logger.Error(ex);
			}
			return null;
		}

		protected override string ConvertBack(object value, Type targetType, string parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}

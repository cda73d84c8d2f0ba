/*
 * Maps a connection status string to the application resource keyed by "UserConnectionStatus_"
 * plus that string, returning null for a null status or a failed lookup.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Dratavo.Wpf.Controls.Converters {
	public class UserConnectionStatusResourceConverter : ValueConverter<string, object, string> {
		protected override object Convert(string value, Type targetType, string parameter, CultureInfo culture) {
			try {
				if(value == null) {
					return null;
				}else {
					string resourceName = "UserConnectionStatus_" + value;
					// Unlike ResourceConverter, an empty status still performs a lookup, using the
					// bare prefix as its key.
					return Application.Current.Resources[resourceName];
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

/*
 * Formats a TimeSpan as compact clock text, leaving out the day and hour fields when they are
 * zero. It shows DefaultEmptyText for null input, non-TimeSpan input or TimeSpan.MinValue.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Dratavo.Wpf.Controls.Converters {
	[ValueConversion(typeof(TimeSpan), typeof(string))]
	public class TimeConverter : IValueConverter {
		public enum TimeFormats {
			ShortTime
		}
		public TimeFormats TimeFormat { get; set; }
		/// <summary>
		/// Null unless set, so empty input then shows no text.
		/// </summary>
		public string DefaultEmptyText { get; set; }

		#region Constructors
		public TimeConverter() {
			TimeFormat = TimeFormats.ShortTime;
		}
		#endregion

		#region ValueConverted Members
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			if(value == null || !(value is TimeSpan)) {
				return DefaultEmptyText;
			}
			TimeSpan time = (TimeSpan)value;
			if(time == TimeSpan.MinValue) {
				return DefaultEmptyText;
			}

			switch(TimeFormat) {
				case TimeFormats.ShortTime: {
						if(time.TotalDays >= 1) {
							// Examples: 1 day 2 h 3 min 4 s gives 1:02:03:04, 1 h 5 min gives
							// 1:05:00, and 45 s gives 00:45.
							return time.ToString("%d\\:hh\\:mm\\:ss");
						}else if(time.TotalHours >= 1) {
							return time.ToString("%h\\:mm\\:ss");
						}else {
							return time.ToString("mm\\:ss");
						}
					}

				// Reached only when TimeFormat holds a value outside the enum, and gives the
				// standard TimeSpan text.
				default: {
						return time.ToString();
					}
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
		#endregion
	}
}

/*
 * Snaps values written back from a bound control to multiples of Interval and passes source values
 * through unchanged.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Dratavo.Wpf.Controls.Converters {
	[ValueConversion(typeof(int), typeof(double))]
	public class DiscreteIntValueConverter : IValueConverter {
		#region Private Members
		private const double Tolerance = 0.0001;
		/// <summary>
		/// Last value returned by ConvertBack; it starts at 0 and is kept per converter instance.
		/// </summary>
		private int _lastValue;
		#endregion

		#region Properties
		public int Interval { get; set; }
		#endregion

		#region IValueConvert Members
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			double number = (double)value;
			// Math.Round uses banker's rounding: with Interval 5, 12.6 gives 15 but 12.5 gives 10,
			// since 2.5 rounds to 2.
			int newValue = ((int)Math.Round(number / Interval)) * Interval;
			if(Math.Abs(newValue - _lastValue) < Tolerance) {
				return _lastValue;
			}
			_lastValue = newValue;
			return newValue;
		}
		#endregion
	}
}

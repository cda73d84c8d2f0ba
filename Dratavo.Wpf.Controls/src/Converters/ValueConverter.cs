using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dratavo.Wpf.Controls.Converters {
	/// <summary>Typed base of a converter whose parameter is not used.</summary>
	public abstract class ValueConverter<TSource, TTarget> : ValueConverter<TSource, TTarget, object> {
	}

	/// <summary>
	/// Typed base of the value converters: the binding's value, result and parameter are turned into
	/// the declared types (an enum or number to a string, an int to a double...) before the typed methods run.
	/// </summary>
	public abstract class ValueConverter<TSource, TTarget, TParam> : IValueConverter {
		protected abstract TTarget Convert(TSource value, Type targetType, TParam parameter, CultureInfo culture);
		protected abstract TSource ConvertBack(TTarget value, Type targetType, TParam parameter, CultureInfo culture);

		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return Convert(To<TSource>(value), targetType, To<TParam>(parameter), culture);
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			return ConvertBack(To<TTarget>(value), targetType, To<TParam>(parameter), culture);
		}

		private static T To<T>(object value) {
			if(value is T) return (T)value;
			if(value == null || value == DependencyProperty.UnsetValue) return default(T);
			if(typeof(T) == typeof(string)) return (T)(object)value.ToString();
			try {
				return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
			}catch(Exception) {
				return default(T);
			}
		}
	}
}

/*
 * Base classes for converters whose bool result comes from a predicate that the subclass passes to
 * the constructor, with IsReversed negating it. The one-type-argument form wraps a predicate that
 * ignores the parameter into the two-argument form, so both share one Convert.
 */
using System;
using System.Globalization;

namespace Dratavo.Wpf.Controls.Converters {
	public abstract class BoolValueConverter<TSourceValue> : BoolValueConverter<TSourceValue, object> {
		protected BoolValueConverter(Func<TSourceValue, bool> isVisible)
			: base(delegate(TSourceValue obj, object p) { return isVisible(obj); }) {
		}
	}

	public abstract class BoolValueConverter<TSourceValue, TParam> : ValueConverter<TSourceValue, bool, TParam> {
		#region Private members
		private readonly Func<TSourceValue, TParam, bool> _isVisible;
		#endregion

		#region Properties
		public bool IsReversed { get; set; }
		#endregion

		#region Constructors
		protected BoolValueConverter(Func<TSourceValue, TParam, bool> isVisible) {
			_isVisible = isVisible;
		}
		#endregion

		#region ValueConverter Members
		protected sealed override bool Convert(TSourceValue value, Type targetType, TParam parameter, CultureInfo culture) {
			if(IsReversed == true) {
				// Convert is sealed, so subclasses change behaviour only through the predicate,
				// and reversal is applied here for all of them.
				return !_isVisible(value, parameter);
			}else {
				return _isVisible(value, parameter);
			}
		}
		protected sealed override TSourceValue ConvertBack(bool value, Type targetType, TParam parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
		#endregion
	}
}

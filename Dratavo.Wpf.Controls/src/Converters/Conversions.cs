/*
 * Static helpers that derive layout and visibility values: a thickness becomes the total
 * horizontal and vertical space it takes, and bools map to Visibility.
 */
using System.Drawing;
using System.Windows;

namespace Dratavo.Wpf.Controls.Converters {
	public static class Conversions {
		public static SizeF ThicknessToSizeF(Thickness thickness) {
			// Opposite sides are summed, so Thickness(1,2,3,4) gives width 4 and height 6.
			return new SizeF((float)(thickness.Left + thickness.Right), (float)(thickness.Top + thickness.Bottom));
		}

		public static Visibility BooleanToVisibility(bool isVisible) {
			return BooleanToVisibility(isVisible, false);
		}
		public static Visibility BooleanToVisibility(bool isVisible, bool isReversed, bool useHidden) {
			if(isReversed == true) isVisible = !isVisible;
			return BooleanToVisibility(isVisible, useHidden);
		}
		/// <summary>
		/// False maps to Hidden only when useHidden is set and to Collapsed otherwise; the
		/// one-argument overload always collapses.
		/// </summary>
		private static Visibility BooleanToVisibility(bool isVisible, bool useHidden) {
			if(isVisible == true) {
				return Visibility.Visible;
			}else if(useHidden == true) {
				return Visibility.Hidden;
			}else {
				return Visibility.Collapsed;
			}
		}
	}
}

/*
 * Converts System.Drawing bitmaps to WPF BitmapSource for bindings by encoding each to PNG in
 * memory and decoding the first frame. The result is cached per source Bitmap instance, so later
 * conversions of that bitmap reuse it. The file also holds a converter that maps a bool to one of
 * two configurable doubles.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Dratavo.Logging;

namespace Dratavo.Wpf.Controls.Converters {
	[ValueConversion(typeof(Bitmap), typeof(BitmapSource))]
	public class AddOnBitmapConverter : IValueConverter {
		/// <summary>
		/// Static, so every converter instance shares it; ConditionalWeakTable holds an entry only
		/// while its Bitmap key stays reachable.
		/// </summary>
		private static ConditionalWeakTable<Bitmap, BitmapSource> _bitmapCache = new ConditionalWeakTable<Bitmap, BitmapSource>();

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			// The cast sits outside the try, so a non-Bitmap value throws InvalidCastException to
			// the caller; null is returned unchanged.
			Bitmap sourceBitmap = (Bitmap)value;
			if(sourceBitmap == null) return value;
			try {
				BitmapSource bitmap = null;
				if(_bitmapCache.TryGetValue(sourceBitmap, out bitmap) == false) {
					MemoryStream stream = new MemoryStream();
					sourceBitmap.Save(stream, ImageFormat.Png);
					PngBitmapDecoder pngDecoder = new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
					bitmap = pngDecoder.Frames[0];
					_bitmapCache.Add(sourceBitmap, bitmap);
				}
				return bitmap;
			}catch(Exception ex) {
				Logger.Error(ex, "Error in bitmap conversion");
				return null;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new Exception("The method or operation is not implemented.");
		}
	}

	public class BoolToDoubleConverter : ValueConverter<bool, double> {
		public double TrueValue { get; set; }
		public double FalseValue { get; set; }

		protected override double Convert(bool value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			return (value == false) ? FalseValue : TrueValue;
		}

		protected override bool ConvertBack(double value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}

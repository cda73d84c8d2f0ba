using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Dratavo.Wpf.Controls.Converters {
	[ValueConversion(typeof(Bitmap), typeof(BitmapSource))]
	public class AddOnBitmapConverter : IValueConverter {
		private static Dictionary<int, BitmapSource> _bitmapCache = new Dictionary<int, BitmapSource>();

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			Bitmap sourceBitmap = (Bitmap)value;
			if(sourceBitmap == null) return value;
			try {
				int hashCode = sourceBitmap.GetHashCode();
				BitmapSource bitmap = null;
				if(_bitmapCache.TryGetValue(hashCode, out bitmap) == false) {
					MemoryStream stream = new MemoryStream();
					sourceBitmap.Save(stream, ImageFormat.Png);
					PngBitmapDecoder pngDecoder = new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
					bitmap = pngDecoder.Frames[0];
					_bitmapCache[hashCode] = bitmap;
				}
				return bitmap;
			}catch {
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

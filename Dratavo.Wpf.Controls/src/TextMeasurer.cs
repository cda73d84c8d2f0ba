/*
 * Estimates the rendered height of text wrapped to a given width. It measures a TextBlock once,
 * derives an average character width and line height from it, and caches both in static fields.
 * GetEstimatedHeight triggers that one-time measurement, then splits the text on '\n' and charges
 * each paragraph a whole number of lines.
 */
using System;
using System.Text;
using System.Windows.Controls;
using System.Windows;

namespace Dratavo.Wpf.Controls
{
    public class TextMeasurer
    {

        /// <summary>
        /// The -1 initial value of _lineHeight marks "not measured yet". The sample is two
        /// 26-letter lines, so half the height gives one line and a twenty-sixth of the wider
        /// line's width gives the average character width.
        /// </summary>
        private static void CheckInitialization()
        {
            if (_lineHeight >= 0) return;

            var builder = new StringBuilder();
            for (char c = 'a'; c <= 'z'; c++)
            {
                builder.Append(c);
            }

            builder.Append("\r\n");
            for (char c = 'A'; c <= 'Z'; c++)
            {
                builder.Append(c);
            }

            TextBlock tb = new TextBlock();
            tb.Text = builder.ToString();
            tb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            _lineHeight = tb.DesiredSize.Height / 2;
            _charWidth = tb.DesiredSize.Width / 26;
        }

        private static double _lineHeight = -1;
        private static double _charWidth = -1;

        public static double GetEstimatedHeight(string text, double width)
        {
            CheckInitialization();
            double height = 0;
            int startIndex = 0;

            // Five characters are taken off as a margin, with at least one per line. Example:
            // width 300 and character width 7 give 42 - 5 = 37 characters per line.
            int charsPerLine = (int)(width / _charWidth) - 5;
            charsPerLine = Math.Max(1, charsPerLine);

            while (startIndex < text.Length)
            {
                int endIndex = text.IndexOf('\n', startIndex);
                if (endIndex < 0)
                {
                    endIndex = text.Length;
                }
                // An empty paragraph still counts as one character, so it takes one line. A
                // trailing '\n' adds no extra line, because the loop ends once startIndex reaches
                // the length.
                int lineLength = Math.Max(1, endIndex - startIndex);
                startIndex = endIndex + 1;

                double paragraphHeight = _lineHeight;
                // Example: an 80-character paragraph at 37 characters per line takes
                // Math.Ceiling(80 / 37) = 3 lines.
                paragraphHeight *= Math.Ceiling((double)lineLength / charsPerLine);
                height += paragraphHeight;
            }

            return height;
        }

    }
}

/*
 * Provides an attached property that makes a TextBlock show its full text as a tooltip only while
 * that text is cut off. Turning the property on hooks Loaded. On load, if trimming is enabled,
 * MouseEnter and MouseLeave are hooked, and each of them recomputes the tooltip. The extension
 * methods measure the text with the TextBlock's own font so the result can be compared with its
 * rendered width.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dratavo.Wpf.Controls
{
    public static class TextBlockUtility
    {
        public static bool GetEnableTextTrimmingTooltip(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnableTextTrimmingTooltipProperty);
        }

        public static void SetEnableTextTrimmingTooltip(DependencyObject obj, bool value)
        {
            obj.SetValue(EnableTextTrimmingTooltipProperty, value);
        }

        // Using a DependencyProperty as the backing store for EnableTextTrimmingTooltip.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty EnableTextTrimmingTooltipProperty =
            DependencyProperty.RegisterAttached("EnableTextTrimmingTooltip", typeof(bool), typeof(TextBlockUtility), new PropertyMetadata(false, OnEnableTextTrimmingTooltipPropertyChanged));

        /// <summary>
        /// Ignores anything that is not a TextBlock. Setting the property to true subscribes to
        /// Loaded, and setting it to false unsubscribes; the setting acts only at load time.
        /// </summary>
        static void OnEnableTextTrimmingTooltipPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = d as TextBlock;
            if (textBlock == null)
            {
                return;
            }

            var newValue = (bool)e.NewValue;
            var oldValue = (bool)e.OldValue;
            if (newValue != oldValue)
            {
                if (newValue)
                {
                    textBlock.Loaded += TextBlock_Load;
                }
                else
                {
                    textBlock.Loaded -= TextBlock_Load;
                }
            }
        }

        static void TextBlock_Load(object sender, RoutedEventArgs e)
        {
            var textBlock = sender as TextBlock;
            if (textBlock == null)
            {
                return;
            }

            MaybeAddHandlers(textBlock);
        }

        /// <summary>
        /// Checks TextTrimming when the TextBlock loads. A TextBlock with no trimming at load gets
        /// no hover handlers, even if trimming is turned on later.
        /// </summary>
        static void MaybeAddHandlers(TextBlock textBlock)
        {
            var hasTrimming = textBlock.TextTrimming != TextTrimming.None;
            if (!hasTrimming)
            {
                return;
            }

            textBlock.MouseEnter += TextBlock_MouseEnterOrLeave;
            textBlock.MouseLeave += TextBlock_MouseEnterOrLeave;
        }

        /// <summary>
        /// Entering and leaving share one handler, so the tooltip is recomputed on both and
        /// reflects the current text and width.
        /// </summary>
        static void TextBlock_MouseEnterOrLeave(object sender, RoutedEventArgs e)
        {
            var textBlock = sender as TextBlock;
            if (textBlock == null)
            {
                return;
            }

            RenderTooltip(textBlock);
        }


        static void RenderTooltip(TextBlock textBlock)
        {
            // Setting a null tooltip removes it, so text that fits shows no tooltip at all.
            var textToRender = IsTrimmed(textBlock) ? textBlock.Text : null;
            ToolTipService.SetToolTip(textBlock, textToRender);
        }

        public static bool IsTrimmed(this TextBlock textBlock)
        {

            var textWidth = MeasureTextWidth(textBlock);
            // Both widths are truncated to whole units before comparing. For example, ActualWidth
            // 120.7 against a text width of 120.9 compares 120 with 120, so it is not counted as
            // trimmed.
            var isTrimmed = (int)textBlock.ActualWidth < (int)textWidth;
            return isTrimmed;
        }

        public static double MeasureTextWidth(this TextBlock textBlock)
        {
            return GetFormattedText(textBlock).Width;
        }

        public static double MeasureTextHeight(this TextBlock textBlock)
        {
            return GetFormattedText(textBlock).Height;
        }


        /// <summary>
        /// Builds the text from the whole Text with the TextBlock's font family, style, weight,
        /// stretch and size and the current thread culture, with no maximum width set, so the
        /// measured width is what the text would need untrimmed.
        /// </summary>
        static FormattedText GetFormattedText(this TextBlock textBlock)
        {
            var typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle,
                  textBlock.FontWeight, textBlock.FontStretch);
            return new FormattedText(textBlock.Text, Thread.CurrentThread.CurrentCulture,
                textBlock.FlowDirection, typeface, textBlock.FontSize, textBlock.Foreground);
        }

    }
}

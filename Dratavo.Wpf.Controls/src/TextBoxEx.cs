/*
 * Adds bindable styling state to a standard TextBox: brushes for hover and focus, an icon and
 * button element, a corner radius, watermark settings, and a flag that follows keyboard focus.
 * Every one of these is a plain dependency property with no change callback, so the class itself
 * never reads them; they take effect only through a style or template that binds or triggers on
 * them. The only behavior is in the constructor and the two focus handlers, which keep
 * HasKeyboardFocus in step with focus so that such a template can react to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dratavo.Wpf.Controls
{
    public class TextBoxEx : TextBox
    {
        /// <summary>
        /// Subscribes to the routed focus events instead of overriding the protected
        /// OnGotKeyboardFocus and OnLostKeyboardFocus methods, so the base TextBox focus handling
        /// runs unchanged.
        /// </summary>
        public TextBoxEx()
        {
            // Matches the registered default of false, but stores it as a local value, which by
            // dependency property precedence outranks any style setter for HasKeyboardFocus.
            this.HasKeyboardFocus = false;
            // Both events bubble, so focus moving onto an element inside this control also reaches
            // these handlers unless that element marks the event handled.
            this.GotKeyboardFocus += OnGotKeyboardFocus;
            this.LostKeyboardFocus += OnLostKeyboardFocus;
        }

        /// <summary>
        /// Sets the flag on every arrival, including one bubbled up from a focused descendant.
        /// </summary>
        private void OnGotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs keyboardFocusChangedEventArgs)
        {
            this.HasKeyboardFocus = true;
        }

        /// <summary>
        /// When focus moves between this control and an element inside it, the loss is raised
        /// before the gain, so the flag ends true; it ends false only when focus leaves entirely.
        /// </summary>
        private void OnLostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs keyboardFocusChangedEventArgs)
        {
            this.HasKeyboardFocus = false;
        }

        #region HoverBorderBrush

        /// <summary>
        /// The six hover and focus brushes all default to null, and none of them has a change
        /// callback, so assigning one redraws nothing here until a template reads it.
        /// </summary>
        public static readonly DependencyProperty HoverBorderBrushProperty =
            DependencyProperty.Register(
                "HoverBorderBrush",
                typeof(Brush),
                typeof(TextBoxEx),
                new PropertyMetadata(null));

        public Brush HoverBorderBrush
        {
            get { return (Brush)this.GetValue(HoverBorderBrushProperty); }
            set { this.SetValue(HoverBorderBrushProperty, value); }
        }

        #endregion

        #region HoverBackgroundBrush

        public static readonly DependencyProperty HoverBackgroundBrushProperty =
            DependencyProperty.Register(
                "HoverBackgroundBrush",
                typeof(Brush),
                typeof(TextBoxEx),
                new PropertyMetadata(null));

        public Brush HoverBackgroundBrush
        {
            get { return (Brush)this.GetValue(HoverBackgroundBrushProperty); }
            set { this.SetValue(HoverBackgroundBrushProperty, value); }
        }

        #endregion

        #region HoverForegroundBrush

        public static readonly DependencyProperty HoverForegroundBrushProperty =
            DependencyProperty.Register(
                "HoverForegroundBrush",
                typeof(Brush),
                typeof(TextBoxEx),
                new PropertyMetadata(null));

        public Brush HoverForegroundBrush
        {
            get { return (Brush)this.GetValue(HoverForegroundBrushProperty); }
            set { this.SetValue(HoverForegroundBrushProperty, value); }
        }

        #endregion

        #region FocusBorderBrush

        public static readonly DependencyProperty FocusBorderBrushProperty =
            DependencyProperty.Register(
                "FocusBorderBrush",
                typeof(Brush),
                typeof(TextBoxEx),
                new PropertyMetadata(null));

        public Brush FocusBorderBrush
        {
            get { return (Brush)this.GetValue(FocusBorderBrushProperty); }
            set { this.SetValue(FocusBorderBrushProperty, value); }
        }

        #endregion

        #region FocusBackgroundBrush

        public static readonly DependencyProperty FocusBackgroundBrushProperty =
            DependencyProperty.Register(
                "FocusBackgroundBrush",
                typeof(Brush),
                typeof(TextBoxEx),
                new PropertyMetadata(null));

        public Brush FocusBackgroundBrush
        {
            get { return (Brush)this.GetValue(FocusBackgroundBrushProperty); }
            set { this.SetValue(FocusBackgroundBrushProperty, value); }
        }

        #endregion

        #region FocusForegroundBrush

        public static readonly DependencyProperty FocusForegroundBrushProperty =
            DependencyProperty.Register(
                "FocusForegroundBrush",
                typeof(Brush),
                typeof(TextBoxEx),
                new PropertyMetadata(null));

        public Brush FocusForegroundBrush
        {
            get { return (Brush)this.GetValue(FocusForegroundBrushProperty); }
            set { this.SetValue(FocusForegroundBrushProperty, value); }
        }

        #endregion

        #region Icon

        /// <summary>
        /// Typed as FrameworkElement rather than object, so only an element instance can be
        /// assigned, not a string or data item for a template to present.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(
                "Icon",
                typeof(FrameworkElement),
                typeof(TextBoxEx),
                new PropertyMetadata(null));

        public FrameworkElement Icon
        {
            get { return (FrameworkElement)this.GetValue(IconProperty); }
            set { this.SetValue(IconProperty, value); }
        }

        #endregion

        #region Button

        public static readonly DependencyProperty ButtonProperty =
            DependencyProperty.Register(
                "Button",
                typeof(FrameworkElement),
                typeof(TextBoxEx),
                new PropertyMetadata(null));

        public FrameworkElement Button
        {
            get { return (FrameworkElement)this.GetValue(ButtonProperty); }
            set { this.SetValue(ButtonProperty, value); }
        }

        #endregion

        #region CornerRadius

        /// <summary>
        /// Defaults to a zero radius on all four corners.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(
                "CornerRadius",
                typeof(CornerRadius),
                typeof(TextBoxEx),
                new PropertyMetadata(new CornerRadius(0.0)));

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)this.GetValue(CornerRadiusProperty); }
            set { this.SetValue(CornerRadiusProperty, value); }
        }

        #endregion

        #region Watermark

        /// <summary>
        /// Only stores the switch, defaulting to false; nothing in this class shows or hides text
        /// based on it.
        /// </summary>
        public static readonly DependencyProperty ShowWatermarkProperty =
            DependencyProperty.Register(
                "ShowWatermark",
                typeof(bool),
                typeof(TextBoxEx),
                new PropertyMetadata(false));

        public bool ShowWatermark
        {
            get { return (bool)this.GetValue(ShowWatermarkProperty); }
            set { this.SetValue(ShowWatermarkProperty, value); }
        }

        /// <summary>
        /// Defaults to the OnFocus member of WatermarkClearType; the value is stored for a template
        /// to read.
        /// </summary>
        public static readonly DependencyProperty WatermarkClearTypeProperty =
            DependencyProperty.Register(
                "WatermarkClearType",
                typeof(WatermarkClearType),
                typeof(TextBoxEx),
                new PropertyMetadata(WatermarkClearType.OnFocus));

        public WatermarkClearType WatermarkClearType
        {
            get { return (WatermarkClearType)this.GetValue(WatermarkClearTypeProperty); }
            set { this.SetValue(WatermarkClearTypeProperty, value); }
        }

        /// <summary>
        /// Defaults to null, so there is no watermark text until one is assigned.
        /// </summary>
        public static readonly DependencyProperty WatermarkTextProperty =
            DependencyProperty.Register(
                "WatermarkText",
                typeof(string),
                typeof(TextBoxEx),
                new PropertyMetadata(null));

        public string WatermarkText
        {
            get { return (string)this.GetValue(WatermarkTextProperty); }
            set { this.SetValue(WatermarkTextProperty, value); }
        }

        public static readonly DependencyProperty WatermarkForegroundBrushProperty =
            DependencyProperty.Register(
                "WatermarkForegroundBrush",
                typeof(Brush),
                typeof(TextBoxEx),
                new PropertyMetadata(null));

        public Brush WatermarkForegroundBrush
        {
            get { return (Brush)this.GetValue(WatermarkForegroundBrushProperty); }
            set { this.SetValue(WatermarkForegroundBrushProperty, value); }
        }

        #endregion

        #region HasKeyboardFocus

        /// <summary>
        /// The setter is public, but any value written from outside is overwritten by the next
        /// focus event.
        /// </summary>
        public bool HasKeyboardFocus
        {
            get { return (bool)this.GetValue(HasKeyboardFocusProperty); }
            set { this.SetValue(HasKeyboardFocusProperty, value); }
        }

        /// <summary>
        /// Registered after the wrapper, which is harmless because static fields are initialized
        /// before the constructor first uses the property.
        /// </summary>
        public static readonly DependencyProperty HasKeyboardFocusProperty =
            DependencyProperty.Register(
                "HasKeyboardFocus",
                typeof(bool),
                typeof(TextBoxEx),
                new PropertyMetadata(false));

        #endregion
    }
}

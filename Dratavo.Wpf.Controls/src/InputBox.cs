/*
 * A templated text input whose text, icon, password mode, watermark and validation state are
 * dependency properties for its template to bind. Validation is driven from outside:
 * ShowValidationError marks the box invalid with a message, ClearValidationError resets it, and
 * any key press sets IsValid back to true. When the template is applied, the control finds the
 * template children named "InputTextBox" and "InputPasswordBox" and listens to their keyboard
 * focus. HasKeyboardFocus is true while either of them holds focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dratavo.Logging;

namespace Dratavo.Wpf.Controls
{
    [TemplatePart(Name = "PART_IconPresenter", Type = typeof(ContentPresenter))]
    public class InputBox : BaseUserControl
    {
        /// <summary>
        /// Icon defaults to null and accepts any FrameworkElement, so the template decides how and
        /// whether it is shown.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(FrameworkElement), typeof(InputBox),
                new PropertyMetadata(null));


        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Text defaults to an empty string rather than null, so bindings that read it never
        /// receive null at start.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(InputBox), new PropertyMetadata(string.Empty));

        public FrameworkElement Icon
        {
            get { return (FrameworkElement)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public bool IsPassword
        {
            get { return (bool)GetValue(IsPasswordProperty); }
            set { SetValue(IsPasswordProperty, value); }
        }

        public string WatermarkText
        {
            get { return (string)GetValue(WatermarkTextProperty); }
            set { SetValue(WatermarkTextProperty, value); }
        }

        public string ValidationError
        {
            get { return (string)GetValue(ValidationErrorProperty); }
            set { SetValue(ValidationErrorProperty, value); }
        }

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        public static readonly DependencyProperty IsPasswordProperty =
            DependencyProperty.Register("IsPassword", typeof(bool), typeof(InputBox), new PropertyMetadata(false));

        public static readonly DependencyProperty WatermarkTextProperty =
            DependencyProperty.Register("WatermarkText", typeof(string), typeof(InputBox), new PropertyMetadata(null));

        public static readonly DependencyProperty ValidationErrorProperty =
            DependencyProperty.Register("ValidationError", typeof(string), typeof(InputBox), new PropertyMetadata(null));

        /// <summary>
        /// IsValid defaults to true, so a new box shows no error until ShowValidationError is
        /// called.
        /// </summary>
        public static readonly DependencyProperty IsValidProperty =
            DependencyProperty.Register("IsValid", typeof(bool), typeof(InputBox), new PropertyMetadata(true));

        /// <summary>
        /// Each key press resets IsValid before normal key handling runs, so an error state ends as
        /// soon as the user edits. Only IsValid changes here; ValidationError keeps its last text.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            IsValid = true;
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Both values are dependency properties, so each assignment updates its bindings
        /// separately, IsValid first.
        /// </summary>
        public void ShowValidationError(string error)
        {
            IsValid = false;
            ValidationError = error;
        }

        /// <summary>
        /// Returns to the no-error state; ValidationError becomes an empty string, not its null
        /// default.
        /// </summary>
        public void ClearValidationError()
        {
            IsValid = true;
            ValidationError = string.Empty;
        }

        /// <summary>
        /// Backing field for a plain CLR property; SetField raises a change notification only when
        /// the value actually changes.
        /// </summary>
        private bool _hasKeyboardFocus;
        public bool HasKeyboardFocus
        {
            get { return _hasKeyboardFocus; }
            set { SetField(ref _hasKeyboardFocus, value, "HasKeyboardFocus"); }
        }

        /// <summary>
        /// Set from OnApplyTemplate; stays null if the template has no matching child.
        /// </summary>
        public TextBox InputTextBox { get; set; }
        public PasswordBox InputPasswordBox { get; set; }
        /// <summary>
        /// The template can be applied more than once, so the handler is removed from the
        /// previously found box before the new one is subscribed; otherwise a stale box would keep
        /// driving HasKeyboardFocus. If a re-applied template lacks one of the children, the
        /// earlier reference and its subscription are kept.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var inputTextBox = GetTemplateChild("InputTextBox") as TextBox;
            var inputPasswordBox = GetTemplateChild("InputPasswordBox") as PasswordBox;
            if (inputTextBox != null)
            {
                if (InputTextBox != null)
                {
                    InputTextBox.IsKeyboardFocusedChanged -= InputTextBox_IsKeyboardFocusedChanged;
                }
                InputTextBox = inputTextBox;
                InputTextBox.IsKeyboardFocusedChanged += InputTextBox_IsKeyboardFocusedChanged;
            }
            if (inputPasswordBox != null)
            {
                if (InputPasswordBox != null)
                {
                    InputPasswordBox.IsKeyboardFocusedChanged -= InputPasswordBox_IsKeyboardFocusedChanged;
                }
                InputPasswordBox = inputPasswordBox;
                InputPasswordBox.IsKeyboardFocusedChanged += InputPasswordBox_IsKeyboardFocusedChanged;
            }
        }

        /// <summary>
        /// The new focus value is OR-ed with the other box's current focus. For example, when the
        /// password box gains focus this yields true whatever the text box reports.
        /// </summary>
        private void InputPasswordBox_IsKeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                HasKeyboardFocus = ((bool) e.NewValue) || (InputTextBox != null && InputTextBox.IsKeyboardFocused);
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Mirror of the password box handler: text box focus OR the password box's current focus.
        /// </summary>
        private void InputTextBox_IsKeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                HasKeyboardFocus = ((bool) e.NewValue) || (InputPasswordBox != null && InputPasswordBox.IsKeyboardFocused);
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex);
            }
        }
    }
}

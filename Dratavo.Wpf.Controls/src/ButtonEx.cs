using System.Windows;
using System.Windows.Controls;

namespace Dratavo.Wpf.Controls
{
    /// <summary>
    /// A button with a selected state: a click toggles IsSelected (a PopupButton's template binds its popup to it).
    /// </summary>
    public class ButtonEx : Button
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(ButtonEx),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        protected override void OnClick()
        {
            IsSelected = !IsSelected;
            base.OnClick();
        }
    }
}

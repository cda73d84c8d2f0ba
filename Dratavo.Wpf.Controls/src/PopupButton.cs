/*
 * Button that carries popup settings (placement mode, placement target, caret target, offsets and
 * content) as dependency properties for its template. After the template is applied it looks up a
 * child PopupEx named "Popup" and subscribes to its Closed event. When that popup closes, the
 * inherited IsSelected is set to false. The subscription is moved from the old popup to the new
 * one each time the template is reapplied.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Dratavo.Logging;
using Dratavo.Wpf.Controls.Extensions;

namespace Dratavo.Wpf.Controls
{
    public class PopupButton : ButtonEx
    {
        /// <summary>
        /// The popup opens below its target by default.
        /// </summary>
        public static readonly DependencyProperty PopupPlacementProperty =
            DependencyProperty.Register("PopupPlacement", typeof(PlacementMode), typeof(PopupButton),
                new PropertyMetadata(PlacementMode.Bottom));

        public static readonly DependencyProperty PopupPlacementTargetProperty =
            DependencyProperty.Register("PopupPlacementTarget", typeof(UIElement), typeof(PopupButton),
                new PropertyMetadata(null));

        public static readonly DependencyProperty PopupCaretPlacementTargetProperty =
            DependencyProperty.Register("PopupCaretPlacementTarget", typeof(UIElement), typeof(PopupButton),
                new PropertyMetadata(null));

        /// <summary>
        /// The default must be the double literal 0.0, because WPF rejects a default value whose
        /// type differs from the registered property type when the property is registered.
        /// </summary>
        public static readonly DependencyProperty PopupHorizontalOffsetProperty =
            DependencyProperty.Register("PopupHorizontalOffset", typeof(double), typeof(PopupButton),
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty PopupVerticalOffsetProperty =
            DependencyProperty.Register("PopupVerticalOffset", typeof(double), typeof(PopupButton),
                new PropertyMetadata(0.0));

        /// <summary>
        /// Any UIElement; null by default, leaving the popup empty unless the template supplies
        /// content.
        /// </summary>
        public static readonly DependencyProperty PopupContentProperty =
            DependencyProperty.Register("PopupContent", typeof(UIElement), typeof(PopupButton),
                new PropertyMetadata(null));

        public PlacementMode PopupPlacement
        {
            get { return (PlacementMode)GetValue(PopupPlacementProperty); }
            set { SetValue(PopupPlacementProperty, value); }
        }

        public UIElement PopupPlacementTarget
        {
            get { return (UIElement)GetValue(PopupPlacementTargetProperty); }
            set { SetValue(PopupPlacementTargetProperty, value); }
        }

        public UIElement PopupCaretPlacementTarget
        {
            get { return (UIElement)GetValue(PopupCaretPlacementTargetProperty); }
            set { SetValue(PopupCaretPlacementTargetProperty, value); }
        }

        public double PopupHorizontalOffset
        {
            get { return (double)GetValue(PopupHorizontalOffsetProperty); }
            set { SetValue(PopupHorizontalOffsetProperty, value); }
        }

        public double PopupVerticalOffset
        {
            get { return (double)GetValue(PopupVerticalOffsetProperty); }
            set { SetValue(PopupVerticalOffsetProperty, value); }
        }

        public UIElement PopupContent
        {
            get { return (UIElement)GetValue(PopupContentProperty); }
            set { SetValue(PopupContentProperty, value); }
        }

        /// <summary>
        /// Remembers the popup that was subscribed to, so a later OnApplyTemplate can detach from
        /// it.
        /// </summary>
        private PopupEx _popup;
        /// <summary>
        /// The handler is removed from the previous popup before the lookup. If the new template
        /// has no "Popup", _popup still points at the old one but no longer receives Closed events
        /// from it.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Lookup failures are logged rather than thrown, so applying the template is not
            // interrupted.
            try
            {
                if (_popup != null)
                {
                    _popup.Closed -= Popup_Closed;
                }
                var p = this.FindChild<PopupEx>("Popup");
                if (p != null)
                {
                    p.Closed += Popup_Closed;
                    _popup = p;
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Public so it can also be attached from outside; any exception from setting IsSelected is
        /// logged and swallowed.
        /// </summary>
        public void Popup_Closed(object sender, System.EventArgs e)
        {
            try
            {
                IsSelected = false;
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex);
            }
        }
    }
}

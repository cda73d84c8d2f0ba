/*
 * Hosts a Popup taken from its control template and moves a caret so that it points at another
 * element. OnApplyTemplate finds the template part named "Popup", hooks its Closed and
 * LayoutUpdated events and drops the hooks on any popup it held before. Closed is passed on to
 * this control's own Closed subscribers. On every popup layout pass, and whenever
 * CaretPlacementTarget changes, UpdateCaretMargin works out CaretMargin so that the caret lines up
 * with the middle of that target. The margin stays unchanged until a template has been applied and
 * the popup is open.
 */
#region Usings

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using Dratavo.Common;
using Dratavo.Logging;

#endregion

namespace Dratavo.Wpf.Controls
{
    public class PopupEx : ContentControl
    {
        #region Public Properties
        #region Public Static Properties
        public static readonly DependencyProperty CaretMarginProperty = DependencyProperty.Register("CaretMargin", typeof(Thickness), typeof(PopupEx),
            new PropertyMetadata(default(Thickness)));

        public static readonly DependencyProperty PlacementProperty = DependencyProperty.Register("Placement", typeof(PlacementMode), typeof(PopupEx),
            new PropertyMetadata(PlacementMode.Bottom));

        public static readonly DependencyProperty PlacementTargetProperty = DependencyProperty.Register("PlacementTarget", typeof(UIElement), typeof(PopupEx),
            new PropertyMetadata(default(UIElement)));

        public static readonly DependencyProperty StaysOpenProperty = DependencyProperty.Register("StaysOpen", typeof(Boolean), typeof(PopupEx),
            new PropertyMetadata(false));

        public static readonly DependencyProperty AllowsTransparencyProperty = DependencyProperty.Register("AllowsTransparency", typeof(Boolean), typeof(PopupEx),
            new PropertyMetadata(false));
        
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(Boolean), typeof(PopupEx),
            new PropertyMetadata(false));

        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(Double), typeof(PopupEx),
            new PropertyMetadata(0.0));

        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(Double), typeof(PopupEx),
            new PropertyMetadata(0.0));

        /// <summary>
        /// Changing the target recalculates the caret margin at once instead of waiting for the
        /// next layout pass.
        /// </summary>
        public static readonly DependencyProperty CaretPlacementTargetProperty = DependencyProperty.Register("CaretPlacementTarget", typeof(UIElement), typeof(PopupEx),
            new PropertyMetadata(default(UIElement), new PropertyChangedCallback(CaretPlacementTargetUpdated)));
        #endregion
        #region Public Data Members
        public PlacementMode Placement
        {
            get { return (PlacementMode)GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }

        public UIElement PlacementTarget
        {
            get { return (UIElement)GetValue(PlacementTargetProperty); }
            set { SetValue(PlacementTargetProperty, value); }
        }

        public Boolean StaysOpen
        {
            get { return (Boolean)GetValue(StaysOpenProperty); }
            set { SetValue(StaysOpenProperty, value); }
        }

        public Boolean AllowsTransparency
        {
            get { return (Boolean)GetValue(AllowsTransparencyProperty); }
            set { SetValue(AllowsTransparencyProperty, value); }
        }
        
        public Boolean IsOpen
        {
            get { return (Boolean)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public Double HorizontalOffset
        {
            get { return (Double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        public Double VerticalOffset
        {
            get { return (Double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }
        
        internal Thickness CaretMargin
        {
            get { return (Thickness)GetValue(CaretMarginProperty); }
            set { SetValue(CaretMarginProperty, value); }
        }

        public UIElement CaretPlacementTarget
        {
            get { return (UIElement)GetValue(CaretPlacementTargetProperty); }
            set { SetValue(CaretPlacementTargetProperty, value); }
        }
        #endregion
        #endregion
        #region Public Events
        public event EventHandler Closed;
        #endregion
        #region Public Methods
        #region Static Methods
        /// <summary>
        /// Does nothing for any object that is not a PopupEx.
        /// </summary>
        private static void CaretPlacementTargetUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PopupEx popupEx = d as PopupEx;
            if (popupEx == null)
                return;

            popupEx.UpdateCaretMargin();
        }
        #endregion
        #region Private Properties
        /// <summary>
        /// Set only by OnApplyTemplate. It stays null when the template has no Popup part named
        /// "Popup", and then UpdateCaretMargin and Closed both stay inactive.
        /// </summary>
        private Popup Popup { get; set; }
        #endregion
        #region Public Constructors
        public PopupEx()
        {
            // Makes WPF look up the theme style keyed by PopupEx, and with it the template that
            // OnApplyTemplate searches.
            DefaultStyleKey = typeof(PopupEx);
        }
        #endregion
        #endregion
        #region Private Methods
        #region Private Event Handlers
        /// <summary>
        /// Raises Closed with this control as the sender rather than the inner Popup, so
        /// subscribers see the PopupEx.
        /// </summary>
        private void Popup_Closed(object sender, System.EventArgs e)
        {
            if (Closed != null)
                Closed(this, e);
        }

        /// <summary>
        /// Recalculates on each layout pass, so the caret follows the target while the popup moves
        /// or resizes.
        /// </summary>
        private void Popup_LayoutUpdated(object sender, System.EventArgs e)
        {
            UpdateCaretMargin();
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Sets only one side of CaretMargin: the top for Left/Right placement and the left for
        /// Top/Bottom placement. For other PlacementMode values it leaves CaretMargin as it was.
        /// Any exception is logged, not rethrown.
        /// </summary>
        private void UpdateCaretMargin()
        {
            RECT rcClient = new RECT();
            try
            {
                // PointToScreen throws when a visual has no PresentationSource, so the target must
                // be connected first. The popup must be open, or its child has no window to
                // measure against.
                if (CaretPlacementTarget != null &&
                    PresentationSource.FromVisual(CaretPlacementTarget) != null &&
                    Popup != null &&
                    Popup.IsOpen &&
                    Popup.Child != null)
                {
                    // The child's HwndSource is the popup's own window, and its handle gives the
                    // screen rectangle that the target position is measured from.
                    var hwndSource = PresentationSource.FromVisual(Popup.Child) as HwndSource;

                    if (hwndSource != null)
                    {
                        double hMargin = 0;
                        double vMargin = 0;
                        double horizontalOffset = 0;
                        double verticalOffset = 0;
                        IntPtr hWnd = hwndSource.Handle;

                        FrameworkElement popupElement = Popup.Child as FrameworkElement;
                        // If the child is not a FrameworkElement, this control's own size is used
                        // as the limit for the caret offset.
                        double popupWidth = popupElement == null ? ActualWidth : popupElement.ActualWidth;
                        double popupHeight = popupElement == null ? ActualHeight : popupElement.ActualHeight;

                        switch (Placement)
                        {
                            case PlacementMode.Left:
                            case PlacementMode.Right:
                                NativeMethods.GetWindowRect(hWnd, ref rcClient);
                                Point hwndSourceXY = new Point(rcClient.Left, rcClient.Top);
                                // The target's screen point halfway down its left edge. The same
                                // offset measured from the popup window's top gives the caret's
                                // vertical position.
                                Point placementTargetXY = CaretPlacementTarget.PointToScreen(new Point(0, ((CaretPlacementTarget as FrameworkElement).ActualHeight / 2.0)));

                                verticalOffset = (placementTargetXY.Y - hwndSourceXY.Y) - 7.3565;
                                // Example: popup top at screen y=50, target middle at y=120,
                                // popupHeight 100. verticalOffset is 70-7.3565=62.6435, and
                                // because 70<100 it is used as is. With the target middle at y=160
                                // the sum is 110≥100, so the margin is clamped to 85. Only the
                                // upper bound is clamped, so a target above the popup gives a
                                // negative margin.
                                vMargin = ((verticalOffset + 7.3565 >= popupHeight) ? popupHeight - 15 : verticalOffset);
                                CaretMargin = new Thickness(0, vMargin, 0, 0);
                                break;
                            case PlacementMode.Top:
                            case PlacementMode.Bottom:
                                NativeMethods.GetWindowRect(hWnd, ref rcClient);
                                hwndSourceXY = new Point(rcClient.Left, rcClient.Top);
                                // The target's screen point halfway along its top edge, used for
                                // Top/Bottom placement.
                                placementTargetXY = CaretPlacementTarget.PointToScreen(new Point((CaretPlacementTarget as FrameworkElement).ActualWidth / 2.0, 0));
                                horizontalOffset = (placementTargetXY.X - hwndSourceXY.X) - 3.678;
                                // Example: popup left at screen x=100, target centre at x=160,
                                // popupWidth 200. horizontalOffset is 60-3.678=56.322, and because
                                // 60<200 it is kept. With the centre at x=310 the sum is 210≥200,
                                // so hMargin becomes 192.
                                hMargin = ((horizontalOffset + 3.678 >= popupWidth) ? popupWidth - 8 : horizontalOffset);
                                CaretMargin = new Thickness(hMargin, 0, 0, 0);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        #endregion
        #endregion
        #region Public Overrides
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            try
            {
                // Unhooks the previous popup when the template is applied again, so a discarded
                // popup no longer raises Closed or updates the caret.
                if (Popup != null)
                {
                    Popup.Closed -= Popup_Closed;
                    Popup.LayoutUpdated -= Popup_LayoutUpdated;
                }
                // Matches the template part by the name "Popup". A missing part or one of another
                // type leaves Popup null.
                Popup = GetTemplateChild("Popup") as Popup;
                if (Popup != null)
                {
                    Popup.Closed += Popup_Closed;
                    Popup.LayoutUpdated += Popup_LayoutUpdated;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        #endregion
    }
}

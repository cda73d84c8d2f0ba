/*
 * A notification control that reports user actions as routed events. When its template is applied,
 * it looks up a close button and a select button by name and wires their Click events. A close
 * click raises the bubbling Close event, and a select click raises the bubbling Click event, so an
 * ancestor can handle either without holding a reference to the toast.
 */
using Dratavo.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dratavo.Wpf.Controls
{

    [TemplatePart(Name = @"PART_IconPresenter", Type = typeof(ContentPresenter))]
    public class Toast : BaseUserControl
    {
        public Toast()
        {
            PreviewMouseLeftButtonUp += Toast_PreviewMouseLeftButtonUp;
        }

        /// <summary>
        /// A part that is missing or is not a ButtonEx is skipped silently, so a template without
        /// either button simply never raises that event.
        /// </summary>
        public override void OnApplyTemplate()
        {
            var btn = this.GetTemplateChild(@"PART_CloseButton");
            if (btn is ButtonEx)
            {
                (btn as ButtonEx).Click += OnCloseClick;
            }

            btn = this.GetTemplateChild(@"PART_SelectButton");
            if (btn is ButtonEx)
            {
                (btn as ButtonEx).Click += OnSelectClick;
            }
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Raised from the close button and bubbles, so a container of several toasts can handle
        /// them all with one handler.
        /// </summary>
        public static readonly RoutedEvent CloseEvent = EventManager.RegisterRoutedEvent
       ("Close", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Toast));

        public event RoutedEventHandler Close
        {
            add { this.AddHandler(CloseEvent, value); }
            remove { this.RemoveHandler(CloseEvent, value); }
        }

        /// <summary>
        /// Raised from the select button and bubbles like Close.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent
       (@"Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Toast));

        public event RoutedEventHandler Click
        {
            add { this.AddHandler(ClickEvent, value); }
            remove { this.RemoveHandler(ClickEvent, value); }
        }

        #region Icon

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(
                "Icon",
                typeof(FrameworkElement),
                typeof(Toast),
                new PropertyMetadata(null));

        public FrameworkElement Icon
        {
            get { return (FrameworkElement)this.GetValue(IconProperty); }
            set { this.SetValue(IconProperty, value); }
        }

        #endregion



        private void Toast_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(ClickEvent));
        }
      
        private void OnCloseClick(object sender, RoutedEventArgs routedEventArgs)
        {
            this.RaiseEvent(new RoutedEventArgs(CloseEvent));
        }

        private void OnSelectClick(object sender, RoutedEventArgs routedEventArgs)
        {
            this.RaiseEvent(new RoutedEventArgs(ClickEvent));
        }
    }
}

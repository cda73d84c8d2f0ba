/*
 * Tab item with two extra dependency properties, a notification flag and a count, for styles or
 * templates to bind.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dratavo.Wpf.Controls
{
    public class NotifiedTabItem : TabItem
    {
        public bool ShowNotifications
        {
            get { return (bool) GetValue(ShowNotificationsProperty); }
            set { SetValue(ShowNotificationsProperty, value); }
        }

        public int NotificationCount
        {
            get { return (int) GetValue(NotificationCountProperty); }
            set { SetValue(NotificationCountProperty, value); }
        }

        /// <summary>
        /// Defaults to false and is independent of NotificationCount; changing the count does not
        /// set the flag.
        /// </summary>
        public static readonly DependencyProperty ShowNotificationsProperty =
            DependencyProperty.Register("ShowNotifications", typeof (bool), typeof (NotifiedTabItem),
                new PropertyMetadata(false));

        /// <summary>
        /// Defaults to 0; no range is enforced, so negative values are accepted.
        /// </summary>
        public static readonly DependencyProperty NotificationCountProperty =
            DependencyProperty.Register("NotificationCount", typeof (int), typeof (NotifiedTabItem),
                new PropertyMetadata(0));
    }
}

/*
 * Declares one navigable view for the navigation control: an integer key and the FrameworkElement
 * type to create. Key accepts an object but is coerced to an int, and KeyValue mirrors the coerced
 * value for lookups. Type is checked on assignment and must derive from FrameworkElement.
 * ExcludeFromNavigationHistory is a boolean flag that defaults to false.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace Dratavo.Wpf.Controls
{
    public class NavigationView : DependencyObject
    {
        /// <summary>
        /// KeyChanging coerces each new value before it is stored, and KeyChanged then copies the
        /// result into KeyValue.
        /// </summary>
        public static readonly DependencyProperty KeyProperty =
            DependencyProperty.Register("Key", typeof(object), typeof(NavigationView), new PropertyMetadata(null, KeyChanged, KeyChanging));
        /// <summary>
        /// Type has no change callback, only a coercion that throws on invalid values.
        /// </summary>
        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register("Type", typeof(Type), typeof(NavigationView), new PropertyMetadata(null, null, TypeChanging));
        public static readonly DependencyProperty ExcludeFromNavigationHistoryProperty =
            DependencyProperty.Register("ExcludeFromNavigationHistory", typeof(bool), typeof(NavigationView), new PropertyMetadata(false));

        public object Key
        {
            get { return GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }
        /// <summary>
        /// Stays 0 until Key is set, because the default null key triggers no change callback.
        /// </summary>
        public int KeyValue { get; private set; }
        public Type Type
        {
            get { return (Type)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }
        public bool ExcludeFromNavigationHistory
        {
            get { return (bool)GetValue(ExcludeFromNavigationHistoryProperty); }
            set { SetValue(ExcludeFromNavigationHistoryProperty, value); }
        }

        #region Dependency Property Callbacks

        /// <summary>
        /// The unboxing cast succeeds only for a boxed int or an enum whose underlying type is int.
        /// A long, a string such as "3", or null fails. With a debugger attached that failure
        /// throws; otherwise it is logged and the key becomes 0.
        /// </summary>
        private static object KeyChanging(DependencyObject d, object baseValue)
        {
            try
            {
                var value = (int)baseValue;
                return value;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached)
                    throw new ArgumentException("Key should be an int or enum value.");
                Logging.Logger.Error(ex, "Key should be an int or enum value.");
                return 0;
            }
        }

        private static void KeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as NavigationView;
            if (view == null) return;

            // NewValue is already coerced, so the cast to int holds.
            view.KeyValue = (int)e.NewValue;
        }

        /// <summary>
        /// Null or a type not assignable to FrameworkElement throws, which rejects the assignment;
        /// for example, typeof(string) is refused.
        /// </summary>
        private static object TypeChanging(DependencyObject d, object baseValue)
        {
            var value = baseValue as Type;
            if (value == null || !typeof(FrameworkElement).IsAssignableFrom(value))
                throw new ArgumentException("The type of View should be inherited from FrameworkElement.");

            return value;
        }
        #endregion
    }
}

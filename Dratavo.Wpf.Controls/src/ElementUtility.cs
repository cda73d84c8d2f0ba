/*
 * Adds or removes a routed event handler on an object only when it is a FrameworkElement; for any
 * other DependencyObject, and for null, which the as cast turns into null, both methods do nothing
 * and raise no error.
 */
using System;
using System.Windows;

namespace Dratavo.Wpf.Controls
{
    public class ElementUtility
    {

        public static void AddHandler(DependencyObject obj, RoutedEvent evt, Delegate handler)
        {
            var fe = obj as FrameworkElement;
            if (fe == null) return;
            fe.AddHandler(evt, handler);
        }

        public static void RemoveHandler(DependencyObject obj, RoutedEvent evt, Delegate handler)
        {
            var fe = obj as FrameworkElement;
            if (fe == null) return;
            fe.RemoveHandler(evt, handler);
        }
   
    }
}

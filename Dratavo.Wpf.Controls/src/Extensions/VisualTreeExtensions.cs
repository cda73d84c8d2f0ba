/*
 * Searches a WPF visual tree depth first for a descendant of a given type, optionally also matched
 * by its FrameworkElement name.
 */
using System.Windows;
using System.Windows.Media;

namespace Dratavo.Wpf.Controls.Extensions
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// Finds the first descendant in the visual tree of the given type and, when a name is given, with that name.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var typed = child as T;
                if (typed != null)
                {
                    var element = child as FrameworkElement;
                    // A typed child that is not a FrameworkElement can match only when no name is
                    // given.
                    if (string.IsNullOrEmpty(childName) || (element != null && element.Name == childName))
                    {
                        return typed;
                    }
                }
                // A child's whole subtree is searched before its next sibling, so the first match
                // in that order wins; a typed child with the wrong name still has its subtree
                // searched.
                var found = FindChild<T>(child, childName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}

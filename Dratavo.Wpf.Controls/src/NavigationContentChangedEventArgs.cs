/*
 * Immutable event data for a navigation: the key and content shown before and after the change.
 */
using System;
using System.Windows;

namespace Dratavo.Wpf.Controls
{
    public sealed class NavigationContentChangedEventArgs : EventArgs
    {
        public int OldKey { get; private set; }
        public FrameworkElement OldContent { get; private set; }
        public int NewKey { get; private set; }
        public FrameworkElement NewContent { get; private set; }

        /// <summary>
        /// Parameters run old first, then new; the private setters fix every value at construction.
        /// </summary>
        public NavigationContentChangedEventArgs(int oldKey, FrameworkElement oldContent, int newKey, FrameworkElement newContent)
        {
            NewKey = newKey;
            OldContent = oldContent;
            OldKey = oldKey;
            NewContent = newContent;
        }
    }
}

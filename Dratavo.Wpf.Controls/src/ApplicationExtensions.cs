/*
 * Tells whether the application has focus: true as soon as any of its windows is active.
 */
using System.Windows;

namespace Dratavo.Wpf.Controls {
    public static class ApplicationExtensions {
        public static bool IsFocused(this Application app) {
            foreach (Window w in app.Windows) {
                if (w.IsActive)
                    return true;
            }
            return false;
        }
    }
}

using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Dratavo.Logging;
using Dratavo.Common;

namespace Dratavo.Wpf.Controls {
    public static class UIElementExtensions {
        // These are P/Invokes used in the FocusSafely extension.
        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowThreadProcessId(IntPtr handle, out int processId);

        /// <summary>
        /// Safely set the focus on an element.
        /// </summary>
        /// <remarks>
        /// Routing aggressive focus to WPF elements is a problem when the main window doesn't have focus.  For example,
        /// this can result on an InvalidOperationException in which WPF disables an entire thread after it can't route
        /// focus.  That only happens in rare circumstances, like hotkeys, you can generally get away with focus.  However,
        /// since that's such a small use case, we should use this extension method that checks for activation before we
        /// try to push focus to something.
        /// </remarks>
        public static void FocusSafely(this UIElement value, bool shouldFocusKeyboard = false) {
            try {
                AppHelper.BeginInvoke(DispatcherPriority.Input, () => {
                    if (ApplicationIsActivated()) {
                        value.Focus();
                        if (shouldFocusKeyboard) {
                            Keyboard.Focus(value);
                        }
                    }
                    else {
                        Logger.Info("Suppressed attempt to focus " + value + " while the app is not active.");
                    }
                }); 
            }
            catch (Exception ex) {
                Logger.Error(ex);
            }
        }

        public static bool ApplicationIsActivated() {
            try {
                IntPtr activatedHandle = GetForegroundWindow();
                if (activatedHandle == IntPtr.Zero) {
                    return false;
                }
                int procId = Process.GetCurrentProcess().Id;
                int activeProcId;
                GetWindowThreadProcessId(activatedHandle, out activeProcId);
                return activeProcId == procId;
            }
            catch (Exception ex) {
                Logger.Error(ex);
                return WindowEx.MainWindow.IsActive;
            }
        }
    }
}

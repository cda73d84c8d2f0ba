/*
 * Provides a borderless WPF window base with a WindowChrome caption, titlebar and footer content
 * slots, and a static modal-mask mechanism centred on a shared MainWindow. On SourceInitialized it
 * captures the native handle, hooks WndProc and turns off the menu drop alignment. It schedules
 * that correction again whenever setting, device, display, theme or colour messages arrive. Routed
 * commands from WindowExCommands drive minimize, maximize/restore and close. ShowSystemMenu pops
 * the native system menu at the cursor and forwards the choice as WM_SYSCOMMAND. ShowModal and
 * modal_Closed share the static _modalWindow and MainWindow to raise and clear the mask around the
 * most recent modal.
 */
namespace Dratavo.Wpf.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shell;
    using Dratavo.Logging;
    using System.Windows.Interop;
    using System.ComponentModel;
    using Dratavo.Common;
    using Dratavo.Common.Extensions;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// These attributes advertise presenter parts to template authors; OnApplyTemplate itself looks
    /// up only the element named WINDOW_MODAL.
    /// </summary>
    [TemplatePart(Name = "PART_ModalPresenter", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "PART_TitlebarPresenter", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "PART_FooterPresenter", Type = typeof(ContentPresenter))]
    public class WindowEx : Window, INotifyPropertyChanged
    {
        #region Constructors and Overrides
        /// <summary>
        /// Window state, activation and deactivation changes all feed the focus tracker. Native
        /// setup waits for SourceInitialized because no window handle exists during construction.
        /// </summary>
        public WindowEx()
        {
            this.StateChanged += UpdateVisibleAndFocused;
            this.Activated += UpdateVisibleAndFocused;
            this.Deactivated += UpdateVisibleAndFocused;
            this.SourceInitialized += InitializeWindowSource;
        }

        static WindowEx()
        {
            // Points the default style key at WindowEx, so the theme style for this type, not the
            // plain Window style, supplies the template that OnApplyTemplate reads.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowEx), new FrameworkPropertyMetadata(typeof(WindowEx)));
        }
        #endregion

        #region Framework
        public string BuildLabel
        {
            get
            {
                // The text is fixed; nothing here varies it.
                return "BETA";
            }
        }
        #endregion


        #region Methods
        /// <summary>
        /// Brings the window forward from any state. A minimized window is restored first and a
        /// hidden one is shown. Activate is called in every case, so an already visible window is
        /// also raised. Exceptions from Show are swallowed, so Activate still runs.
        /// </summary>
        public virtual void ShowWindow()
        {
            if (this.WindowState == WindowState.Minimized)
            {
                this.WindowState = WindowState.Normal;
            }
            if (!this.IsVisible)
            {
                try
                {
                    this.Show();
                }
                catch
                {
                }
            }
            this.Activate();
        }
        public void HideWindow()
        {
            // Hide keeps the window and its handle alive, unlike Close, so ShowWindow can bring it
            // back later.
            this.Hide();
        }
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Titlebar content of any type, for the template to present; it has no default and no
        /// change callback.
        /// </summary>
        public static readonly DependencyProperty TitlebarProperty = DependencyProperty.Register("Titlebar", typeof(object), typeof(WindowEx), new PropertyMetadata());
        public object Titlebar
        {
            get { return this.GetValue(WindowEx.TitlebarProperty); }
            set { this.SetValue(WindowEx.TitlebarProperty, value); }
        }

        /// <summary>
        /// Footer content, stored the same way as Titlebar.
        /// </summary>
        public static readonly DependencyProperty FooterProperty = DependencyProperty.Register("Footer", typeof(object), typeof(WindowEx), new PropertyMetadata());
        public object Footer
        {
            get { return this.GetValue(WindowEx.FooterProperty); }
            set { this.SetValue(WindowEx.FooterProperty, value); }
        }

        /// <summary>
        /// WM_SYSCOMMAND is the message ShowSystemMenu posts back with the command the user chose.
        /// </summary>
        private const int WM_SYSCOMMAND = 0x112;
        private const int WM_GETMINMAXINFO = 0x24;
        #endregion
        /// <summary>
        /// Set in InitializeWindowSource from the window's presentation source; WndProc is hooked
        /// onto it there.
        /// </summary>
        HwndSource hwndSource;

        #region Notify Property Changed
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the PropertyChanged event passing in the property name as the parameter
        /// </summary>
        /// <param name="name">property name</param>
        public void OnPropertyChanged(string name)
        {
            // The delegate is copied to a local, so a subscriber removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Anorexic helper method for setting a property.  It doesn't even check if the property value changed 
        /// because that store value integrity is dependant upon other libraries.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="field"></param>
        /// <param name="value"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        [Obsolete("Please use SetField instead.  It will not return true if ref field == value")]
        protected bool SetFieldOld<T>(ref T field, T value, string propertyName)
        {
            // Assigns and notifies unconditionally and always returns true, so listeners hear
            // about the name even when the value did not change.
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Determines if the field is not equal to the value, sets the field to value and raises a notify event.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="field"></param>
        /// <param name="value"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        protected bool SetField<T>(ref T field, T value, string propertyName)
        {
            // Equality uses EqualityComparer<T>.Default. For example, a field holding 5 set to 5
            // returns false and raises nothing; reference types compare through their Equals
            // override when they have one.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            // The field is updated before notifying, so handlers that read the property see the
            // new value.
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Determines if the field is not equal to the value, sets the field to value and raises a notify event
        /// for each property name provided
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="field"></param>
        /// <param name="value"></param>
        /// <param name="propertyNames"></param>
        /// <returns></returns>
        protected bool SetField<T>(ref T field, T value, params string[] propertyNames)
        {
            // Same equality gate as the single-name overload. On a change each name in
            // propertyNames is raised in order; an empty array still updates the field and returns
            // true without raising anything.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            foreach (string propertyName in propertyNames)
            {
                OnPropertyChanged(propertyName);
            }
            return true;
        }
        #endregion
        #region System Menu
        /// <summary>
        /// A zero flag tells DeleteMenu that its position argument is a command ID such as SC_MOVE,
        /// not an index.
        /// </summary>
        private const int MF_BYCOMMAND = 0x00000000;
        /// <summary>
        /// Native handle captured in InitializeWindowSource. It is zero until SourceInitialized has
        /// fired, and ShowSystemMenu depends on that having happened.
        /// </summary>
        private IntPtr _windowHandle;

        [DllImport("user32.dll")]
        private static extern bool DeleteMenu(int hMenu, int uPosition, int uFlags);

        /// <summary>
        /// With revert 0, GetSystemMenu returns the window's own modifiable copy of the system
        /// menu, so deletions made through it stay on that window.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hwnd, int revert);

        /// <summary>
        /// With TPM_RETURNCMD, the call returns the chosen command ID, or zero when the menu is
        /// dismissed, instead of posting WM_COMMAND.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int TrackPopupMenu(int hMenu, int wFlags,
           int x, int y, int nReserved, int hwnd, ref RECT lprc);

        /// <summary>
        /// Flags for EnableMenuItem and DeleteMenu. MF_BYPOSITION evaluates to 0x400. Every value
        /// passed to EnableMenuItem leaves that bit clear, so items are always addressed by command
        /// ID.
        /// </summary>
        private enum SystemMenuStatus
        {
            MF_BYCOMMAND = 0,
            MF_BYPOSITION = MF_BYCOMMAND | 0x00000400,
            MF_DISABLED = 0x00000002,
            MF_GRAYED = 0x00000001,
            MF_ENABLED = 0
        }
        /// <summary>
        /// System-command IDs that ShowSystemMenu uses to address menu items and to test the
        /// returned command against SC_RESTORE.
        /// </summary>
        enum SystemCommands
        {
            SC_SIZE = 0xF000,
            SC_MOVE = 0xF010,
            SC_MINIMIZE = 0xF020,
            SC_MAXIMIZE = 0xF030,
            SC_CLOSE = 0xF060,
            SC_VSCROLL = 0xF070,
            SC_HSCROLL = 0xF080,
            SC_KEYMENU = 0xF100,
            SC_RESTORE = 0xF120,
            SC_HOTKEY = 0xF150,
            SC_DEFAULT = 0xF160,
            SC_CONTEXTHELP = 0xF180,
        }
        #endregion

        /// <summary>
        /// The message is queued, so the window handles the forwarded system command after
        /// ShowSystemMenu has returned.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern Int32 PostMessage(Int32 hWnd, Int32 Msg, Int32 wParam, Int32 lParam);
        /// <summary>
        /// Combined in ShowSystemMenu: TPM_RIGHTBUTTON lets the right button pick items, and
        /// TPM_RETURNCMD makes TrackPopupMenu return the selection.
        /// </summary>
        const int TPM_RIGHTBUTTON = 0x0002;
        const int TPM_RETURNCMD = 256;
        /// <summary>
        /// Backing field for the static MainWindow property, shared by every WindowEx instance and
        /// by the static modal methods.
        /// </summary>
        private static WindowEx mainWindow;
        /// <summary>
        /// When WndProc receives any of these messages, it schedules SetAlignment again.
        /// </summary>
        const int WM_WININICHANGE = 26;
        const int WM_DEVICECHANGE = 537;
        const int WM_DISPLAYCHANGE = 126;
        const int WM_THEMECHANGED = 794;
        const int WM_SYSCOLORCHANGE = 21;
        /// <summary>
        /// Runs each time the template is applied. It binds the three window commands to OnCommand,
        /// installs the chrome and wires the optional overlay. Any exception is logged, and the
        /// steps after the failing one are skipped.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            try
            {
                this.CommandBindings.Add(new CommandBinding(WindowExCommands.MinimizeWindow, OnCommand));
                this.CommandBindings.Add(new CommandBinding(WindowExCommands.MaximizeWindow, OnCommand));
                this.CommandBindings.Add(new CommandBinding(WindowExCommands.CloseWindow, OnCommand));
                // Only secondary windows close on Escape. The comparison runs when the template is
                // applied, so MainWindow must be assigned before the main window's template is
                // applied, or the main window will close on Escape too.
                if ((MainWindow == null || !this.Equals(MainWindow)))
                {
                    InputBindings.Add(new KeyBinding(WindowExCommands.CloseWindow, Key.Escape, ModifierKeys.None));
                }

                // Zero glass thickness and corner radius give a plain rectangular frame.
                // CaptionHeight 54 makes the top 54 device-independent units act as the title bar
                // for dragging and double-click maximize.
                WindowChrome chrome = new WindowChrome();
                chrome.GlassFrameThickness = new Thickness(0);
                chrome.CornerRadius = new CornerRadius(0);
                chrome.CaptionHeight = 54;
                WindowChrome.SetWindowChrome(this, chrome);

                // The overlay is optional: a template without an element named WINDOW_MODAL simply
                // gets no click-to-close behaviour.
                Grid windowOverlay = GetTemplateChild("WINDOW_MODAL") as Grid;
                if (windowOverlay != null)
                {
                    windowOverlay.MouseLeftButtonUp += windowModal_MouseLeftButtonUp;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        /// <summary>
        /// MaximizeWindow toggles. A maximized window returns to Normal; any other state, including
        /// Minimized, becomes Maximized.
        /// </summary>
        private void OnCommand(object sender, ExecutedRoutedEventArgs args)
        {
            if (args.Command == WindowExCommands.MinimizeWindow)
            {
                WindowState = WindowState.Minimized;
            }
            else if (args.Command == WindowExCommands.MaximizeWindow)
            {
                if (WindowState == WindowState.Maximized)
                {
                    WindowState = WindowState.Normal;
                }
                else
                {
                    WindowState = WindowState.Maximized;
                }
            }
            else if (args.Command == WindowExCommands.CloseWindow)
            {
                Close();
            }
        }
        /// <summary>
        /// Raised from UpdateVisibleAndFocused only when the computed state flips; the argument
        /// carries the new value.
        /// </summary>
        public event EventHandler<CEventArgs<bool>> FocusedChanged;
        private void UpdateVisibleAndFocused(object sender, EventArgs e)
        {
            // The stored value starts at true, so the first event fires only once IsReallyFocused
            // reports false. Repeated calls that give the same result raise nothing.
            bool isVisibleAndFocused = this.IsReallyFocused();
            if (isVisibleAndFocused != _isVisibleAndFocused)
            {
                _isVisibleAndFocused = isVisibleAndFocused;
                var handler = FocusedChanged;
                if (handler != null)
                {
                    handler(this, new CEventArgs<bool>(isVisibleAndFocused));
                }
            }
        }

        volatile bool _isVisibleAndFocused = true;
        /// <summary>
        /// Returns IntPtr.Zero until InitializeWindowSource has run.
        /// </summary>
        public IntPtr Handle { get { return _windowHandle; } }
        /// <summary>
        /// Pops the native system menu at the mouse position and acts on the choice. Move and Size
        /// are removed. Restore and Maximize are enabled opposite each other, depending on whether
        /// the window is maximized. Any chosen command other than Restore is posted back as
        /// WM_SYSCOMMAND, so default handling such as minimize or close runs.
        /// </summary>
        public void ShowSystemMenu()
        {
            // Cursor.Position is in screen pixels, which TrackPopupMenu takes directly, so no
            // conversion to WPF units is made.
            System.Windows.Point point = new System.Windows.Point(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y);

            IntPtr systemMenu = GetSystemMenu(_windowHandle, 0);
            DeleteMenu(systemMenu.ToInt32(), (int)SystemCommands.SC_MOVE, MF_BYCOMMAND);
            
            //enable/disable restore
            if (this.WindowState == WindowState.Maximized)
            {
                EnableMenuItem(systemMenu.ToInt32(), (int)SystemCommands.SC_RESTORE, (int)SystemMenuStatus.MF_ENABLED);
                EnableMenuItem(systemMenu.ToInt32(), (int)SystemCommands.SC_MAXIMIZE, (int)SystemMenuStatus.MF_DISABLED);
            }
            else
            {
                EnableMenuItem(systemMenu.ToInt32(), (int)SystemCommands.SC_RESTORE, (int)SystemMenuStatus.MF_DISABLED);
                EnableMenuItem(systemMenu.ToInt32(), (int)SystemCommands.SC_MAXIMIZE, (int)SystemMenuStatus.MF_ENABLED);
            }
            DeleteMenu(systemMenu.ToInt32(), (int)SystemCommands.SC_SIZE, MF_BYCOMMAND);
            RECT rect = new RECT();
            int menuCommand = TrackPopupMenu(systemMenu.ToInt32(), TPM_RIGHTBUTTON | TPM_RETURNCMD, (int)point.X, (int)point.Y, 0, _windowHandle.ToInt32(), ref rect);
            // Zero means the menu was dismissed without a choice, so nothing happens.
            if (menuCommand != 0)
            {
                // Restore sets WindowState directly and returns without posting a message.
                if(menuCommand == (int)SystemCommands.SC_RESTORE)
                { 
                    this.WindowState = WindowState.Normal;
                    return;
                }
                PostMessage(_windowHandle.ToInt32(), WM_SYSCOMMAND, menuCommand, 0);
            }
        }

        /// <summary>
        /// Four sequential 32-bit ints in Win32 RECT order, so the struct can be passed by ref to
        /// TrackPopupMenu.
        /// </summary>
        public struct RECT
        {
            public int Left;        // x position of upper-left corner
            public int Top;         // y position of upper-left corner
            public int Right;       // x position of lower-right corner
            public int Bottom;      // y position of lower-right corner
        }

     
        [DllImport("user32.dll", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern bool EnableMenuItem(Int32 hMenu, Int32 UIDEnabledItem, Int32 uEnable);

        #region HandleInitialized
        /// <summary>
        /// Raised with a null sender after Handle is valid and WndProc is hooked. Subscribers must
        /// attach before the window first shows.
        /// </summary>
        public event EventHandler HandleInitialized;
        private void InitializeWindowSource(object sender, EventArgs e)
        {
            // The hook is added only when the source is an HwndSource; the handle is read either
            // way.
            hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
            if ((hwndSource != null))
            {
                hwndSource.AddHook(WndProc);
            }
            WindowInteropHelper helper = new WindowInteropHelper(this);
            _windowHandle = helper.Handle;
            // Applied here, so the alignment is corrected before any menu of this window opens.
            SetAlignment();
            // Handler exceptions are logged rather than thrown out of SourceInitialized.
            try
            {
                var handler = HandleInitialized;
                if (handler != null)
                {
                    handler(null, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        #endregion

        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        #region WndProc
        /// <summary>
        /// Never sets handled and always returns zero, so every message still reaches default
        /// processing. It only watches the five change notifications.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_WININICHANGE:
                case WM_DEVICECHANGE:
                case WM_DISPLAYCHANGE:
                case WM_THEMECHANGED:
                case WM_SYSCOLORCHANGE:
                    try
                    {
                        // TaskEx.TryRun receives an action that waits 2 ms and then reruns
                        // SetAlignment. Exceptions thrown while handing it over are logged.
                        Dratavo.Common.Extensions.TaskEx.TryRun(new Action(()=> { System.Threading.Thread.Sleep(2); SetAlignment(); }));
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                    break;
            }
            return IntPtr.Zero;
        }
        #endregion

        #region SetAlignment
        /// <summary>
        /// Static and process-wide. When SystemParameters.MenuDropAlignment reports true, it uses
        /// reflection to find the private static field _menuDropAlignment on SystemParameters and
        /// sets it to false. If the field is missing, GetField returns null and SetValue throws,
        /// which lands in the catch and is logged.
        /// </summary>
        public static void SetAlignment()
        {
            bool menuDropAlignment = SystemParameters.MenuDropAlignment;
            if (menuDropAlignment)
            {
                try
                {
                    Type type = typeof(SystemParameters);
                    var param = type.GetField("_menuDropAlignment", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                    param.SetValue(null, false);
                    menuDropAlignment = SystemParameters.MenuDropAlignment;
                }
                catch
                {
                    Logger.Error("Failed to fix menu alignment.");
                }
            }
        }
        #endregion
        #region MainWindow
        /// <summary>
        /// Process-wide and assigned by callers. ShowModal and modal_Closed act on it,
        /// OnApplyTemplate uses it to decide the Escape binding, and null is allowed.
        /// </summary>
        public static WindowEx MainWindow
        {
            get { return WindowEx.mainWindow; }
            set { WindowEx.mainWindow = value; }
        }
        #endregion
        #region Modal
        /// <summary>
        /// Defaults to false. ShowModal sets it on MainWindow, and modal_Closed clears it only when
        /// ModalContent is null.
        /// </summary>
        public static readonly DependencyProperty IsModalVisibleProperty = DependencyProperty.Register("IsModalVisible", typeof(bool), typeof(WindowEx), new PropertyMetadata(false));

        /// <summary>
        /// Use this to show/hide the modal mask.
        /// </summary>
        public bool IsModalVisible
        {
            get { return (bool)GetValue(IsModalVisibleProperty); }
            set { SetValue(IsModalVisibleProperty, value); }
        }

        /// <summary>
        /// When this holds a FrameworkElement, ShowModal hides it and modal_Closed makes it visible
        /// again; other values are left untouched.
        /// </summary>
        public static readonly DependencyProperty ModalContentProperty = DependencyProperty.Register("ModalContent", typeof(object), typeof(WindowEx), new PropertyMetadata(null));

        /// <summary>
        /// Content that is hidden while a modal window is shown over this window.
        /// </summary>
        public object ModalContent
        {
            get { return GetValue(ModalContentProperty); }
            set { SetValue(ModalContentProperty, value); }
        }

        /// <summary>
        /// Close modal upon click of background
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void windowModal_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Logger.Info("User is attempting to close modal by clicking background.");
            // Closes _modalWindow only when its IsModal() extension reports false; otherwise the
            // click is only logged.
            if (_modalWindow != null && !_modalWindow.IsModal())
            {
                _modalWindow.Close();
            }       
        }

        /// <summary>
        /// Holds only the latest window given to ShowModal and is nulled by whichever tracked
        /// window closes.
        /// </summary>
        private static Window _modalWindow;

        /// <summary>
        /// Show a modal aysync
        /// </summary>
        /// <param name="modal"></param>
        /// <param name="isModal"></param>
        public static void ShowModalAsync(Window modal, bool isModal = true)
        {
            // Hands ShowModal to AppHelper.BeginInvoke instead of calling it here. With isModal
            // true, ShowModal blocks in ShowDialog until the modal closes.
            AppHelper.BeginInvoke(() =>
            {
                ShowModal(modal, isModal);
            });
        }

        /// <summary>
        /// Shows a modal window over the main window.
        /// </summary>
        /// <param name="modal"></param>
        /// <param name="isModal"></param>
        public static void ShowModal(Window modal, bool isModal = true, WindowStartupLocation centerLocation = WindowStartupLocation.CenterOwner)
        {
            // The whole body runs inside AppHelper.Invoke, and any exception is logged together
            // with the window.
            AppHelper.Invoke(() =>
            {
                try
                {
                    if (MainWindow != null)
                    {
                        // The mask is raised and the owner set before showing, so CenterOwner
                        // positions the modal relative to MainWindow. An owner the caller already
                        // set is kept.
                        MainWindow.IsModalVisible = true;
                        MainWindow.ShowFocus(false);
                        if (modal.Owner == null)
                        {
                            modal.Owner = MainWindow;
                        }
                        //find the window's content and hide it while the modal modal is open.
                        if (MainWindow.ModalContent is FrameworkElement)
                        {
                            FrameworkElement fe = MainWindow.ModalContent as FrameworkElement;
                            fe.Visibility = Visibility.Hidden;
                        }
                        // The requested startup location applies only when a MainWindow exists;
                        // without one, the modal is always centred on screen.
                        modal.WindowStartupLocation = centerLocation;
                    }
                    else
                    {
                        modal.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    }
                    _modalWindow = modal;
                    // modal_Closed removes this subscription when the window closes.
                    modal.Closed += modal_Closed;
                    // ShowDialog cannot be called on a window that is already visible, so it is
                    // used only for a hidden window. A visible window, or isModal false, goes
                    // through Show, which returns at once.
                    if (isModal && !modal.IsVisible)
                    {
                        modal.ShowDialog();
                    }
                    else
                    {
                        modal.Show();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "ShowModal failed. Window: " + modal);
                }
            });
        }

        /// <summary>
        /// Runs when a window tracked by ShowModal closes. It detaches itself, forgets the tracked
        /// modal and undoes the masking on MainWindow.
        /// </summary>
        private static void modal_Closed(object sender, EventArgs e)
        {
            Window modal = (Window)sender;
            modal.Closed -= modal_Closed;
            _modalWindow = null;

            if (MainWindow != null)
            {
                try
                {
                    // With no ModalContent, the mask is turned off. With FrameworkElement content,
                    // only its visibility is restored, and IsModalVisible keeps its current value.
                    if (MainWindow.ModalContent == null)
                    {
                        MainWindow.IsModalVisible = false;
                    }
                    else
                    {
                        if (MainWindow.ModalContent is FrameworkElement)
                        {
                            FrameworkElement fe = MainWindow.ModalContent as FrameworkElement;
                            fe.Visibility = Visibility.Visible;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            }

        }
        #endregion
    }
}

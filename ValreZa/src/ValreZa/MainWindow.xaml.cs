using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Runtime.InteropServices;

using Dratavo.UpdaterCore;

namespace ValreZa
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public MainWindow()
        {
            InitializeComponent();

            try
            {
                this.StateChanged += OnStateChanged;
            }
            catch
            {
                // do nothing
            }
        }

        private void OnStateChanged(object sender, EventArgs e)
        {
            switch (this.WindowState)
            {
                case WindowState.Normal:
                    App.IsTrayed = false;
                    break;
                case WindowState.Maximized:
                    break;
                case WindowState.Minimized:
                    App.IsTrayed = true;
                    break;
                default:
                    break;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var hwnd = new WindowInteropHelper(this).Handle;
            SetWindowLong(hwnd, -16, GetWindowLong(hwnd, -16) & ~0x80000);

            // Bind to the UpdateManager
            this.DataContext = UpdateManager.Instance;

            UpdateManager.Instance.Log("ValreZa.exe - " + System.DateTime.Now);

            // Follow the events that we care about
            UpdateManager.Instance.UpdateComplete += new EventHandler<UpdateCompleteEventArgs>(Instance_UpdateComplete);
            UpdateManager.Instance.UpdateAvailable += new EventHandler<UpdateEventArgs>(Instance_UpdateAvailable);

            // Fire off the update manager
            UpdateManager.Instance.CheckForUpdatesAsync(new Uri[] { App.UpdaterUrl, App.AlternateUpdaterUrl }, App.ReleaseType, App.ActualReleaseType, false, true);
        }

        void Instance_UpdateAvailable(object sender, UpdateEventArgs e)
        {
            if (!e.NeedsUpdate)
            {
                // Nothing needs updated.  Close down.  But, check to make sure that
                // we have a Dratavo client to run.
                if (File.Exists("Dratavo.exe"))
                {
                    if (App.IsTrayed)
                    {
                        Process.Start("Dratavo.exe", "/trayed");
                    }
                    else
                    {
                        Process.Start("Dratavo.exe");
                    }
                }
                else
                {
                    MessageBox.Show("Your Dratavo installation has become corrupted. Please uninstall and reinstall the Dratavo Client.");
                }

                // Nothing needs updated.  Close down.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    Close();
                }));
            }
        }

        void Instance_UpdateComplete(object sender, UpdateCompleteEventArgs e)
        {
            // We have this second check due to bugs in the setup package that seemed to cause this file go go missing.
            if (File.Exists("Dratavo.exe"))
            {
                List<string> cmdLineArgs = new List<string>();

                if (!e.IsComplete || e.Error != null)
                {
                    // Tell the client to show the error page
                    cmdLineArgs.Add("/error");
                }
                else
                {
                    // Tell the client to show that the updates have completed
                    cmdLineArgs.Add("/updated");
                }

                if (App.IsTrayed)
                {
                    cmdLineArgs.Add("/trayed");
                }

                if (!App.ShowActivated)
                {
                    cmdLineArgs.Add("/noactivate");
                }                

                if (cmdLineArgs.Count == 0)
                {
                    Process.Start("Dratavo.exe");
                }
                else
                {
                    string args = string.Join(" ", cmdLineArgs.ToArray());
                    Process.Start("Dratavo.exe", args);
                }
            }
            else
            {
                MessageBox.Show("Your Dratavo installation has become corrupted. Please uninstall and reinstall the Dratavo Client.");
            }

            // All files have been updated.  Close down.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                Close();
            }));
        }
    }
}

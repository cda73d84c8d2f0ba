/*
 * Entry point for the updater. Main hands the arguments to SingleInstanceManager, which constructs
 * and runs this App; a later launch while it is running reaches Activate instead of starting
 * again. OnStartup loads the XAML, then Application_Startup logs the arguments, hooks exception
 * logging, parses command-line switches into the static fields and shows MainWindow. MainWindow
 * later reads those static fields when it starts the update check and relaunches the client.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

using Dratavo.UpdaterCore;

namespace ValreZa
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, IActivatable
    {

        #region Public Static Members

        /// <summary>
        /// Defaults used unless overridden by switches parsed in Application_Startup; MainWindow
        /// passes both endpoints, this one first, to the update check.
        /// </summary>
        public static Uri UpdaterUrl = new Uri("https://updates.clientservice.example/windows/");
        public static ReleaseTypes ReleaseType = ReleaseTypes.Beta;
        public static Uri AlternateUpdaterUrl = new Uri("https://updates-backup.clientservice.example/windows/");
        /// <summary>
        /// Passed to the update check alongside ReleaseType; set independently through "/actual=".
        /// </summary>
        public static ReleaseTypes ActualReleaseType = ReleaseTypes.Beta;
        /// <summary>
        /// MainWindow also rewrites this when the window is minimized or restored, so it reflects
        /// the latest state rather than only the switch.
        /// </summary>
        public static bool IsTrayed = false;
        public static bool ShowActivated = true;

        #endregion
        
        #region Main

        [STAThread]
        public static void Main(string[] args)
        {
            // We don't want multiple instances of the Updater launching,
            // so we need to use our special single instance code.
            SingleInstanceManager<App> sim = new SingleInstanceManager<App>();
            // Blocks until the application exits.
            sim.Run(args);
        }

        #endregion

        #region Overrides

        protected override void OnStartup(StartupEventArgs e)
        {
            // Loads the XAML before Application_Startup so its resources exist when MainWindow is
            // created.
            InitializeComponent();

            Application_Startup(this, e);

            base.OnStartup(e);
        }

        #endregion

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            #region Command Line Argument Logging

            // Get the command line arguments
            if (e.Args != null)
            {
                // For example the switches "/trayed" and "/noactivate" are logged as
                // "/trayed,/noactivate".
                UpdateManager.Instance.Log("Starting updater with args: " + string.Join(",", e.Args.ToArray()));
            }
            else
            {
                UpdateManager.Instance.Log("Starting updater without args...");
            }

            #endregion

            #region Exception Handling

            // Both handlers only log; the dispatcher handler leaves Handled false, so WPF's
            // default handling still follows.
            DispatcherUnhandledException += Application_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            #endregion

            #region Command Line Argument Check

            // If there is one provided, we'll set the application version that we are 
            // checking for.
            foreach (string arg in e.Args)
            {
                // Prefixes match case-insensitively and the value keeps its original case, so
                // "/RELEASETYPE=x" gives "x", parsed ignoring case. Enum.TryParse also accepts
                // numeric strings. An unparseable value leaves the current setting; a later switch
                // of the same kind overrides an earlier one.
                if (arg.ToLowerInvariant().StartsWith("/releasetype="))
                {
                    string releaseTypeString = arg.Remove(0, "/releasetype=".Length);
                    ReleaseTypes releaseType;
                    if (Enum.TryParse(releaseTypeString, true, out releaseType))
                    {
                        ReleaseType = releaseType;
                    }
                }
                else if (arg.ToLowerInvariant().StartsWith("/actual="))
                {
                    string actualReleaseTypeString = arg.Remove(0, "/actual=".Length);
                    ReleaseTypes actualReleaseType;
                    if (Enum.TryParse(actualReleaseTypeString, true, out actualReleaseType))
                    {
                        ActualReleaseType = actualReleaseType;
                    }
                }
                else if (arg.ToLowerInvariant().StartsWith("/url="))
                {
                    string updateUrl = arg.Remove(0, "/url=".Length);

                    // Make the URI from it if a url was provided
                    if (!string.IsNullOrEmpty(updateUrl) && Uri.IsWellFormedUriString(updateUrl, UriKind.Absolute))
                    {
                        UpdaterUrl = new Uri(updateUrl);
                    }
                }
                else if (arg.ToLowerInvariant() == "/trayed")
                {
                    UpdateManager.Instance.Log("Updater Mode: Trayed");
                    IsTrayed = true;
                }
                else if (arg.ToLowerInvariant() == "/noactivate")
                {
                    UpdateManager.Instance.Log("Updater Mode: No Activate");
                    ShowActivated = false;
                }
            }

            #endregion

            #region Display the main window

            try
            {
                MainWindow mainWindow = new MainWindow();

                // Trayed mode wins over ShowActivated: the window starts minimized and is never
                // activated on show.
                if (IsTrayed)
                {
                    mainWindow.ShowActivated = false;
                    mainWindow.WindowState = WindowState.Minimized;
                }
                else
                {
                    mainWindow.ShowActivated = ShowActivated;
                }
                
                mainWindow.Show();
            }
            catch (Exception ex)
            {
                // If the window cannot be created or shown, the error is logged and the process
                // ends rather than running without a window.
                UpdateManager.Instance.LogError(ex);
                Shutdown();
            }

            #endregion
        }

        /// <summary>
        /// Activates this running application.
        /// </summary>
        public void Activate(ReadOnlyCollection<string> args)
        {
            try
            {
                // The arguments from the second launch are not used; before a main window exists
                // the request is ignored.
                if (Application.Current == null || Application.Current.MainWindow == null)
                {
                    return;
                }

                // A hidden window is shown before being activated; WindowState is not changed, so
                // a minimized window stays minimized.
                if (!Application.Current.MainWindow.IsVisible)
                {
                    Application.Current.MainWindow.Show();
                }

                if (!Application.Current.MainWindow.IsActive)
                {
                    Application.Current.MainWindow.Activate();
                }
            }
            catch (Exception ex)
            {
                UpdateManager.Instance.LogError(ex);
            }
        }

        #region Event Handlers
        
        private static void CurrentDomain_UnhandledException( object s, UnhandledExceptionEventArgs args )
        {
            UpdateManager.Instance.LogError( (Exception) args.ExceptionObject );
        }

        private static void Application_DispatcherUnhandledException( object s, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs args )
        {
            UpdateManager.Instance.LogError( args.Exception );
        }

        #endregion

    }
}

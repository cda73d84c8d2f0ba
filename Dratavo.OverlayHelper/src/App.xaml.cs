using System;
using System.Windows;
using Dratavo.Overlay.Networking;
using Dratavo.Overlay;

namespace Dratavo.OverlayHelper
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            int exitcode = -1;
            try
            {
                OverlayClient.Instance.Connect();
                exitcode = 0;
            } catch
            {
               exitcode = 1337;
            }
            Environment.ExitCode = exitcode;

            Environment.Exit(exitcode);
        }
    }
}

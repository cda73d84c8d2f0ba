/*
 * On Windows with major version 6 or above, startup runs netsh elevated to reserve an HTTP URL
 * prefix on port 4480 for every user, so a listener can bind to it without administrator rights.
 * Any failure is ignored.
 */
#region

using System;
using System.Diagnostics;
using System.Windows;

#endregion

namespace JalvoVia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        [STAThread]
        static void Main(string[] args)
        {
            // Windows Vista/7+...
            if (Environment.OSVersion.Version.Major >= 6)
            {
                // The "+" host wildcard matches any host name on that port.
                NetAclChecker.AddAddress("http://+:4480/fenlalia/");                
            }
        }
    }

    public static class NetAclChecker
    {
        public static void AddAddress(string address)
        {
            try
            {
                // Run netsh
                // add urlacl url=XYZ user=EVERYONE
                string args = string.Format("http add urlacl url={0} user=Everyone listen=yes", address);
                var info = new ProcessStartInfo("netsh", args);

                // Verb "runas" only takes effect with UseShellExecute true, and it asks for
                // elevation because adding a urlacl needs administrator rights.
                info.Verb = "runas";
                info.CreateNoWindow = true;
                info.WindowStyle = ProcessWindowStyle.Hidden;

                info.UseShellExecute = true;
                // This blocks until netsh exits. If elevation is declined, Process.Start throws
                // and the catch swallows the exception.
                Process.Start(info).WaitForExit();
            }
            catch
            {
                // Ignore
            }
        }
    }
}

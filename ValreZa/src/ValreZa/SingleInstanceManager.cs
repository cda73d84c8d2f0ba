using System;
using System.Windows;

using Microsoft.VisualBasic.ApplicationServices;

namespace ValreZa
{
    /// <summary>
    /// Interface needed for a .Net Application class to work with the <see cref="WindowsFormsApplicationBase"/>.
    /// </summary>
    public interface IActivatable
    {
        /// <summary>
        /// Callback to handle activation requests in an application instance.
        /// </summary>
        void Activate(System.Collections.ObjectModel.ReadOnlyCollection<string> value);
    }

    /// <summary>
    /// Not a real form, used to carry all the WindowsFormsApplicationBase stuff here instead of in the main application class.
    /// </summary>
    public class SingleInstanceManager<T> : WindowsFormsApplicationBase where T : Application, IActivatable, new()
    {
        private T _application;
        private bool _wasRun;

        public SingleInstanceManager()
        {
            this.IsSingleInstance = true;
        }

        /// <summary>
        /// mandatory override of the base class
        /// </summary>
        /// <param name="eventArgs"></param>
        /// <returns></returns>
        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs eventArgs)
        {
            base.OnStartup(eventArgs); 
            // Instantiate the .Net application implementing IActivatable
            _application = new T();
            _application.Run();
            _wasRun = true;
            return false;
        }

        /// <summary>
        /// mandatory override for the activation 
        /// </summary>
        /// <param name="eventArgs"></param>
        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);
            _application.Activate(eventArgs.CommandLine);
        }

        /// <summary>
        /// Force Run
        /// </summary>
        /// <param name="args"></param>
        public static void ForceRun(string[] args)
        {
            while (!DoRun(args))
            {
                // additional runs require memory cleanup. 
                // This speeds up the weird part where the main thread returns to 
                // the main app but the main app is kept alive a while.
                // This way the processes are kickd out quicker.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }
        }

        private static bool DoRun(string[] args)
        {
            try
            {
                SingleInstanceManager<T> manager = new SingleInstanceManager<T>();
                manager.Run(args);
                // Run also returns once it has passed the arguments on to the instance already running.
                return true;
            }
            catch (CantStartSingleInstanceException)
            {
                return false;
            }
        }

    }

}

/*
 * Decides whether this process is the first to hold a named mutex, and while alive keeps the
 * application's exit, error and power-mode handlers attached. Construction subscribes the handlers
 * and creates the mutex; application exit calls Dispose, which detaches them all and releases the
 * mutex only when this instance owns it.
 */
using Chipmunk.Common;
using Microsoft.Win32;
using System;
using System.Reflection;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;

namespace Chipmunk
{
    internal class SingleInstance : IDisposable
    {
        private bool isFirstInstance;
        private Mutex mutex;

        internal SingleInstance(string name, bool global)
        {
            Application.ApplicationExit += OnApplicationExit;
            Application.ThreadException += GlobalErrorHandler.OnThreadException;
            AppDomain.CurrentDomain.UnhandledException += GlobalErrorHandler.OnAppDomainException;
            SystemEvents.PowerModeChanged += OnPowerModeChanged;
            string mutexName = GetMutexName(name, global);
            // With initiallyOwned true, isFirstInstance comes back true only when this call
            // created the mutex, and only then does this instance own it.
            this.mutex = new Mutex(true, mutexName, out isFirstInstance);
        }

        internal bool IsFirstInstance
        {
            get { return this.isFirstInstance; }
        }
        private static string GetMutexName(string name, bool global)
        {
            string mutexName = Assembly.GetExecutingAssembly().GetName().Name;
            // If executed in the context of Terminal Services clients,
            // the mutex is prefixed with Global to make it accessible to all sessions.
            if (global && IsWindows2000OrAbove())
            {
                mutexName = "Global\\" + mutexName;
            }
            // For assembly Chipmunk, global true and name a\b on Windows 2000 or later, the result
            // is Global\Chipmunka_b; backslashes are replaced because a backslash in a mutex name
            // marks a namespace.
            mutexName += name == null ? string.Empty : name.Replace('\\', '_');
            return mutexName;
        }

        private void OnApplicationExit(object sender, EventArgs e)
        {
            this.Dispose();
        }
        private void OnPowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            // Only resuming from suspend is acted on; other power modes are ignored.
            switch (e.Mode)
            {
                case PowerModes.Resume:
                    var payload = StateService.ChipmunkEvents[EventType.OnChipmunkResume].GetPayload().ToPluginPayload();
                    PluginHost.GetInstance().SendInternalEvent(payload);
                    break;
            }
        }

        public void Dispose()
        {
            Application.ApplicationExit -= OnApplicationExit;
            Application.ThreadException -= GlobalErrorHandler.OnThreadException;
            AppDomain.CurrentDomain.UnhandledException -= GlobalErrorHandler.OnAppDomainException;
            SystemEvents.PowerModeChanged -= OnPowerModeChanged;
            if (this.mutex != null)
            {
                if (this.isFirstInstance)
                {
                    this.mutex.ReleaseMutex();
                }
                this.mutex.Close();
                // Clearing the field makes a second Dispose skip the release.
                this.mutex = null;
            }
        }

        private static bool IsWindows2000OrAbove()
        {
            System.OperatingSystem os = System.Environment.OSVersion;
            bool isWindowsNT = os.Platform == PlatformID.Win32NT;
            // Version 5.0 is the lowest that passes, and 6.1 compares greater; non-NT platforms
            // always return false.
            return isWindowsNT && (os.Version.CompareTo(new Version(5, 0, 0, 0)) >= 0);
        }
    }
}

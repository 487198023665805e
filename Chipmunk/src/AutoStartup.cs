/*
 * Registers the running executable to start at user logon by writing a value under the current
 * user's Run registry key. It can also remove that value, and it reconciles the stored AutoStartup
 * setting with what the registry holds. All three methods share the same key path, value name and
 * quoted value. None of them lets an exception escape: failures are wrapped in an
 * ApplicationException and handed to GlobalErrorHandler.
 */
using System;
using System.Windows.Forms;

using Microsoft.Win32;

namespace Chipmunk
{
    class AutoStartup
    {
        internal static void Activate()
        {
            try
            {
                RegistryKey runKey = Registry.CurrentUser.OpenSubKey(path, true);

                // OpenSubKey returns null when the Run key is absent; in that case nothing is
                // written and no error is reported.
                if (runKey != null)
                {
                    runKey.SetValue(name, value);
                }
            }
            catch (Exception e)
            {
                ApplicationException ae = new ApplicationException("Auto startup could not be activated. ", e);
                GlobalErrorHandler.OnChipmunkException(null, new ExceptionEventArgs(ae));
            }
        }

        internal static void Deactivate()
        {
            try
            {
                RegistryKey runKey = Registry.CurrentUser.OpenSubKey(path, true);

                if (runKey != null)
                {
                    // DeleteValue throws when the value does not exist, so deactivating twice
                    // reaches the catch block and the global handler.
                    runKey.DeleteValue(name);
                }
            }
            catch (Exception e)
            {
                ApplicationException ae = new ApplicationException("Auto startup could not be deactivated. ", e);
                GlobalErrorHandler.OnChipmunkException(null, new ExceptionEventArgs(ae));
            }
        }

        internal static void Synnchronize()
        {
            try
            {
                RegistryKey runKey = Registry.CurrentUser.OpenSubKey(path, true);

                if (runKey != null)
                {
                    string val = (string)runKey.GetValue(name);

                    if (val != null)
                    {
                        // A stored value that differs, for example after the executable has moved,
                        // is overwritten with the current path; either way the setting becomes
                        // true.
                        if (val == value)
                        {
                            IsolatedStorage.Settings.AutoStartup = true;
                        }
                        else
                        {
                            runKey.SetValue(name, value);
                            IsolatedStorage.Settings.AutoStartup = true;
                        }

                        return;
                    }
                }

                // Reached when the key or the value is missing.
                IsolatedStorage.Settings.AutoStartup = false;
            }
            catch (Exception e)
            {
                ApplicationException ae = new ApplicationException("Auto startup synchronization failed. ", e);
                GlobalErrorHandler.OnChipmunkException(null, new ExceptionEventArgs(ae));
            }
        }

        internal static string path = @"Software\Microsoft\Windows\CurrentVersion\Run"; 

        internal static string name = "QuaroTra Controller"; 

        /// <summary>
        /// The quotes keep a path containing spaces together as one command.
        /// </summary>
        internal static string value = "\"" + Application.ExecutablePath + "\"";
    }
}

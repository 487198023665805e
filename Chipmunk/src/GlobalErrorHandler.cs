/*
 * Collects exceptions from three sources into one path: exceptions Chipmunk reports itself,
 * exceptions that reach the AppDomain unhandled, and exceptions on the Windows Forms UI thread.
 * OnException logs each one as a critical entry and then shows an ErrorDialog. If the main window
 * exists, the dialog is shown modally with that window as owner, and the call is marshalled onto
 * the window's thread when needed. If logging or showing the dialog throws, the handler falls back
 * to a fatal message box, unloads all plugins and ends the process.
 */
namespace Chipmunk
{
    using System;
    using System.Security.Principal;
    using System.Windows.Forms;

    using Chipmunk.Common;

    /// <summary>
    /// Logs exceptions and reports them to the user.
    /// </summary>
    internal static class GlobalErrorHandler
    {
        /// <summary>
        /// Handles an exception reported by Chipmunk.
        /// </summary>
        /// <param name="sender">The object where the method is handling the event.</param>
        /// <param name="args">ExceptionEventArgs that contains the event data.</param>
        internal static void OnChipmunkException(object sender, ExceptionEventArgs args)
        {
            // Exceptions reported through this event are passed as not unhandled (false), unlike
            // the AppDomain and thread handlers, which pass true.
            OnException(args.Exception, false);
        }

        internal static void OnAppDomainException(object sender, System.UnhandledExceptionEventArgs args)
        {
            // ExceptionObject is typed as object, so anything that is not a System.Exception is
            // silently ignored here.
            if (args.ExceptionObject is System.Exception)
            {
                // it's a .NET exception...
                if (!(args.ExceptionObject is System.Threading.ThreadAbortException))
                {
                    // The cast cannot fail, because the outer check has already confirmed the
                    // object is an Exception.
                    OnException((System.Exception)args.ExceptionObject, true);
                }
            }
        }

        internal static void OnThreadException(object sender, System.Threading.ThreadExceptionEventArgs args)
        {
            // Thread exceptions are always treated as unhandled, with no ThreadAbortException
            // filter as in the AppDomain handler.
            OnException(args.Exception, true);
        }

        private static void OnException(Exception e, bool unhandled)
        {
            // Logging and the dialog share one try, so a failure in either one drops straight to
            // the fatal path below.
            try
            {
                LoggingService.AddLogEntry("Chipmunk Exception", e.ToString(), LogEntryType.Critical);
                ShowExceptionDialog(e, unhandled);
            }
            catch
            {
                try
                {
                    // This message box sits in its own try so that the finally still runs if
                    // showing it throws.
                    MessageBox.Show("Fatal Error. Chipmunk is in an unrecoverable state.", "Fatal Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    // exit immediately...
                    Plugins.Framework.PluginManager.UnloadAll();
                    // The process exits with code 0 in every case, after PluginManager.UnloadAll
                    // has been called.
                    System.Environment.Exit(0);
                }
            }
        }

        private static void ShowExceptionDialog(Exception e, bool unhandled)
        {
            // The using block disposes the dialog once ShowDialog returns, whichever branch
            // displayed it.
            using (ErrorDialog dialog = new ErrorDialog(e, unhandled))
            {
                if ((StateService.MainWindow != null))
                {
                    // InvokeRequired is true when this runs off the window's thread, for example
                    // from the AppDomain handler. Invoke then runs ShowDialog synchronously on the
                    // UI thread, with the main window passed as the owner argument.
                    if (StateService.MainWindow.InvokeRequired)
                    {
                        ShowDialogHandler del = new ShowDialogHandler(dialog.ShowDialog);
                        StateService.MainWindow.Invoke(del, new object[] { StateService.MainWindow });
                    }
                    else
                    {
                        dialog.ShowDialog(StateService.MainWindow);
                    }
                }
                else
                {
                    // With no main window, for example before it has been created, the dialog is
                    // shown without an owner on the current thread.
                    dialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Matches the signature of Form.ShowDialog(IWin32Window), so dialog.ShowDialog can be
        /// wrapped and passed to Control.Invoke.
        /// </summary>
        private delegate DialogResult ShowDialogHandler(IWin32Window owner);
    }
}

/*
 * Starts the Windows Forms application only in the first running instance for this product name,
 * enabling visual styles when the OS supports themes and the stored setting allows it, then runs
 * AppContext until it exits.
 */
using System;
using System.Windows.Forms;

namespace Chipmunk
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            // Later instances skip the body and exit at once.
            using (SingleInstance instance = new SingleInstance(Application.ProductName, true))
            {
                if (instance.IsFirstInstance)
                {
                    try
                    {
                        if (OSFeature.Feature.IsPresent(OSFeature.Themes) && IsolatedStorage.Settings.EnableVisualStyles)
                        {
                            Application.EnableVisualStyles();
                            Application.SetCompatibleTextRenderingDefault(false);
                        }
                        AppContext context = new AppContext();
                        Application.Run(context);
                    }
                    catch (Exception ex)
                    {
                        // Startup errors are passed to the application's thread exception
                        // handling.
                        Application.OnThreadException(ex);
                    }
                }
            }
        }
    }
}

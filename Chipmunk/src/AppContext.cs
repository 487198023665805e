using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

using Chipmunk.Common;
using Chipmunk.Interfaces;
using Chipmunk.Properties;

using Infralution.Licensing;

namespace Chipmunk
{
	/// <summary>
	/// This class is responsible for creating the system tray icon, initializing
	/// the application and hiding the main GUI. It also contains the logic for
	/// displaying the GUI via clicking on the systray icon and closing the system
	/// via the pop-up context menu.
	/// </summary>
	internal class AppContext : ApplicationContext
	{
		private MainForm form;
		/// <summary>
		/// The licence parameters come from resources, and the licence file name is fixed.
		/// </summary>
		private readonly string LICENSE_PARAMETERS = Resources.LICENSE_PARAMETERS;
		private readonly string LICENSE_FILE = "chipmunk.lic";

		internal AppContext()
		{
			// Licensing
			// create the license provider
			EncryptedLicenseProvider licenseProvider = null;

			// create a new license
			EncryptedLicense license = null;

			// Any failure while reading the licence ends the process at once, before any window
			// exists.
			try
			{
				// instantiate a license provider
				licenseProvider = new EncryptedLicenseProvider();

				// check for a valid license
				license = licenseProvider.GetLicense(LICENSE_PARAMETERS, LICENSE_FILE);
			}
			catch
			{
				// close the application
				Environment.Exit(0);
			}

			// if we don't have a valid license
			if (license == null)
			{
				// open the "License Install" dialog
				LicenseInstallForm licenseForm = new LicenseInstallForm();
				// A null return means the user installed no licence, so startup falls through to
				// the evaluation check.
				license = licenseForm.ShowDialog("QuaroTra Controller 2.0", "www.avcontroller.example", LICENSE_FILE);
			}

			// licensing code
			if (license == null)
			{
				// check if it's an evaluation version
				EvaluationMonitor evaluationMonitor = new EvaluationMonitor("A0B0AD12-3D67-4e34-B2DA-F9669912BE5E");

				// evaluation has expired
				if((evaluationMonitor.DaysInUse > StateService.TrialPeriod) || evaluationMonitor.Invalid)
				{
					string text = String.Format("Your {0} day evaluation has expired." +
						"\nPlease visit www.avcontroller.example" +
						"\nto purchase the product.", StateService.TrialPeriod);

					string caption = "Licensing";
					MessageBoxButtons button = MessageBoxButtons.OK;
					MessageBoxIcon icon = MessageBoxIcon.Asterisk;

					MessageBox.Show(text, caption, button, icon);

					// close the application
					Environment.Exit(0);
				}
				// evaluation is valid
				else
				{
					// pass the days in use to StateService
					StateService.DaysInUse = evaluationMonitor.DaysInUse;

					// set the license mode to LicenseMode.Trial
					StateService.LicenseMode = LicenseMode.Trial;

					// The shown limit is TrialItemLimit - 1, so the count given to users is one
					// less than the configured value.
					string text = String.Format("The trial version is fully functional " +
						"but limits the number of items\nthat can be added to the Command Tree to " +
						"{0}. This allows you\nto fully evaluate the product before making " +
						"a decision to purchase.\n\nYou are on day {1} of your {2} day evaluation",
						StateService.TrialItemLimit - 1, evaluationMonitor.DaysInUse, StateService.TrialPeriod);

					string caption = "Information";
					MessageBoxButtons button = MessageBoxButtons.OK;
					MessageBoxIcon icon = MessageBoxIcon.Asterisk;

					MessageBox.Show(text, caption, button, icon);
				}
			}
			// we got a valid license
			else
			{
				// set the license mode to LicenseMode.Activated
				StateService.LicenseMode = LicenseMode.Activated;

				// set the license key
				StateService.LicenseKey = license.LicenseKey;

				// pattern for locating GUIDs
				string strRegex = @"\{([\da-f]{8}-[\da-f]{4}-[\da-f]{4}-[\da-f]{4}-[\da-f]{12})\}";

				// the original string
				string originalString = license.ProductInfo;

				// create a regex
				Regex re = new Regex(strRegex,
					RegexOptions.IgnoreCase);

				// match it against the original string
				Match m = re.Match(originalString);

				// if it found a match
				if(m.Success)
				{
					// set the SerialNumber in StateService to the contents of the match
					StateService.SerialNumber = m.Groups[1].Value;

					// set the LicensedUser to the origingalString sans the serial number
					StateService.LicensedUser = originalString.Replace(m.Value, String.Empty);
				}
				else
				{
					// if the product info contains no valid serial number then
					// the user has a license generated from an older licenser version
					// which is invalid
					string text = "Invalid license key.\nPlease contact support@avcontroller.example.";

					string caption = "Licensing";
					MessageBoxButtons button = MessageBoxButtons.OK;
					MessageBoxIcon icon = MessageBoxIcon.Asterisk;

					MessageBox.Show(text, caption, button, icon);

					// close the application
					Environment.Exit(0);
				}
			}

			// show the splash screen if the settings say so
			if (IsolatedStorage.Settings.ShowSplashScreen)
			{
				Splasher.Show();
				// Brief pause so the splash screen is drawn before the slower startup work begins.
				Thread.Sleep(500);
			}

			// initialize the logging service
			LoggingService.Initialize();

			// start logging if it is enabled
			if (IsolatedStorage.Settings.EnableLogging)
			{
				LoggingService.Start();
			}

			Splasher.Status = "Initializing User Interface...";

			// instantiate the main form
			form = new MainForm();
			// Must be set before the plugin load starts, since Utilities.InvokeMessageBox reads
			// MainWindow from other threads.
			StateService.MainWindow = form;

			// initialize plugins and start services in a new thread
			MethodInvoker pluginInvoker = new MethodInvoker(Loader.GetInstance().Initialize);

			// Plugins load on a worker thread, so the UI comes up without waiting for them. Errors
			// go to GlobalErrorHandler.
			Utilities.BeginInvoke(pluginInvoker, null);

			// show the main window if the properties say so
			if(IsolatedStorage.Settings.HideOnStartUp)
			{
				// Initialize is used instead of Show, so the form is prepared but not shown at
				// startup.
				form.Initialize();
			}
			else
			{
				form.Show();
				form.Activate();
			}
		}
	}
}

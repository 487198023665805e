using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Security.Permissions;
using System.Xml;
using System.Xml.Serialization;
using Chipmunk.Common;

// StrongNameIdentityPermission is obsolete, but not for this purpose...
#pragma warning disable 0618

namespace Chipmunk
{
    /// <summary>
    /// The static constructor runs Initialize on first use, and every path assigns settings.
    /// Settings is therefore never null after that unless deserialization yields null.
    /// </summary>
    internal static class IsolatedStorage
    {
        private static string configFileName;
        private static IsolatedStorageFile isoStore;
        private static Settings settings;

        static IsolatedStorage()
        {
            configFileName = "chipmunk.xml";
            isoStore = null;
            Initialize();
        }

        [StrongNameIdentityPermission(SecurityAction.Demand,
        PublicKey = "0024000004800000940000000602000000240000525341310004000001000100e1ef22c" +
                            "2988814adfd071e27b9332207c1426530881f3abc6a3bd4244ae70fd1c69f47" +
                            "90dd0e30555a49841073ed3f820c4877249a9a0e3b587df6485b7dab6e24d2d" +
                            "5a0eec8c8ef512edf6475b50af1b74ef8225b77615b3abb38c2902ab86c1933" +
                            "b34f68ea0649345c897ed0ffdac49af04e3e4c7a3f33df0df894a4aa7bc0")]
        private static void Initialize()
        {
            try
            {
                // Read user settings from file in isolated storage.  Initialize settings if file doesn't exist.
                isoStore = IsolatedStorageFile.GetUserStoreForAssembly();
                // GetFileNames takes a search pattern, so the loop still checks for an exact
                // match.
                string[] fileNames = isoStore.GetFileNames(configFileName);
                foreach (string file in fileNames)
                {
                    if (file == configFileName)
                    {
                        // Isolated storage file found. Proceed to read settings.
                        ReadSettings();
                        return;
                    }
                }
                // With no stored file, defaults are used, and nothing is written until
                // SaveSettings runs.
                settings = new Settings();
            }
            catch (Exception exc)
            {
                // Unexpected error while trying to read user settings.
                // Reset user settings to initial default values.
                settings = new Settings();

                // Log it...
                string msg = string.Format("There was an error while attempting to retrieve user settings from isolated storage. {0}{1}", Environment.NewLine, exc.ToString());
                // Failures here, such as an unavailable store, are only logged. The application
                // carries on with default settings.
                LoggingService.AddLogEntry("Read User Settings", msg, LogEntryType.Error);
            }
            
        }

        internal static void ReadSettings()
        {
            // Read user settings from file in isolated storage.
            try
            {
                using (IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(configFileName,
                      FileMode.Open, isoStore))
                {
                    // Construct a serializer.
                    XmlSerializer ser = new XmlSerializer(typeof(Settings));

                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    // DTDs are prohibited and no resolver is set, so no entity or external
                    // reference in the file is processed. A file that contains a DTD throws and
                    // falls to the catch, which resets to defaults.
                    readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                    readerSettings.XmlResolver = null;

                    // Deserialize the settings from the stream.
                    using (XmlReader reader = XmlReader.Create(isoStream, readerSettings))
                    {
                        settings = (Settings)ser.Deserialize(reader);
                    }
                }
            }
            catch (Exception exc)
            {
                // Unexpected error while trying to read user settings.
                // Reset user settings to initial default values.
                settings = new Settings();

                // Report this through the global error handler.
                ApplicationException appExc = new ApplicationException("There was an error while attempting to retrieve user settings from isolated storage. ",exc);
                // Read failures, unlike failures in Initialize, are reported through the global
                // error handler.
                GlobalErrorHandler.OnChipmunkException(null, new ExceptionEventArgs(appExc));
            }
        }

        internal static void SaveSettings()
        {
            // Write those settings to file in isolated storage.
            try
            {
                // DateTime.Now.ToString uses the current culture, so the stored text depends on
                // the user's locale.
                settings.PreviouslyStopped = DateTime.Now.ToString();
                settings.PreviouslyStarted = StateService.LastStarted;
                // FileMode.Create truncates any existing file. If serialization fails partway, the
                // file is left incomplete, and the next ReadSettings rejects it and falls back to
                // defaults.
                using (IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(configFileName,
                   FileMode.Create, isoStore))
                {
                    // Construct a serializer.
                    XmlSerializer ser = new XmlSerializer(typeof(Settings));

                    // Serialize the whole configuration...
                    ser.Serialize(isoStream, settings);
                }
            }
            catch (Exception exc)
            {
                // Unexpected error while trying to save user settings.

                // Log this...
                string msg = string.Format("There was an error while attempting to save settings to isolated storage.{0}{1}", Environment.NewLine ,exc.ToString());
                // Save errors are logged and swallowed, so callers are never told that settings
                // were not written.
                LoggingService.AddLogEntry("Save User Settings", msg, LogEntryType.Error);
            }
        }

        internal static Settings Settings
        {
            get { return settings; }
        }
    }
}

/*
 * Connects a USBUIRT infrared device to the plugin host. Setting PluginHost checks the driver
 * version and creates the Controller, and from then on each received code is passed to the host as
 * a payload. Transmit reads the code, format, repeat and pause variables from a payload and sends
 * the code through that same Controller. The command dialog builds payloads of this shape. The
 * settings dialog is refused while the error flag is set or no Controller exists. The host is kept
 * in a static field shared by every instance and used by the static logging helper, so PluginHost
 * must be set before SendLogEntry runs.
 */
namespace Chipmunk.Plugins.USBUIRT {
    using System;
    using System.Windows.Forms;
    using Chipmunk.Plugins.Interfaces;
    using Chipmunk.Common;
    using System.Threading;

    [Serializable]
    public class Program : IChipmunkPlugin, IPlugin, IDisposable {
        /// <summary>
        /// Used both as the device ID on payloads and as the plugin ID on log entries.
        /// </summary>
        private const Int32 deviceID = 3;
        internal static readonly String name = "USBUIRT Infrared";
        private const String description = "Enables Infrared commands to be sent and received via the USBUIRT device";
        private const String author = "Example Media Works Ltd";
        private const String section = "Chipmunk Plugins";
        private const LearnDialog usesLearnDialog = LearnDialog.Yes;
        private const Boolean usesSettingsDialog = true;
        private const Boolean usesCommandDialog = true;
        private Boolean disposed;
        /// <summary>
        /// Because this field is static, the host most recently assigned on any instance is the one
        /// that every instance and SendLogEntry use.
        /// </summary>
        private static IPluginHost pluginHost;
        [NonSerialized()]
        private Controller mc;
        private Boolean error;
        private String errorMessage = String.Empty;
        private readonly DateTime date = new DateTime(2007, 3, 15);
        private readonly Version version = new Version(2, 0, 2, 0);

        public Program()
        {
        }

        ~Program()
        {
            CleanUp(false);
        }

        public IPluginHost PluginHost
        {
            get { return pluginHost; }
            set
            {
                pluginHost = value;

                // Assigning the host is what starts the device. Any exception during that start is
                // logged as a warning and recorded in the error fields that the dialogs show
                // later.
                try
                {
                    RunPlugin();
                }
                catch (Exception exception)
                {
                    SendLogEntry(exception, "Plugin Warning", LogEntryType.Warning);
                    error = true;
                    errorMessage = "Either the device is not installed; or it is not working correctly.";
                }
            }
        }

        public Int32 DeviceID
        {
            get { return deviceID; }
        }

        public String Name
        {
            get { return name; }
        }

        public String Section
        {
            get { return section; }
        }

        public String Description
        {
            get { return description; }
        }

        public String Author
        {
            get { return author; }
        }

        public Version Version
        {
            get { return version; }
        }

        public DateTime Date
        {
            get { return date; }
        }

        public LearnDialog UsesLearnDialog
        {
            get { return usesLearnDialog; }
        }

        public Boolean UsesCommandDialog
        {
            get { return usesCommandDialog; }
        }

        public Boolean UsesSettingsDialog
        {
            get { return usesSettingsDialog; }
        }

        /// <summary>
        /// Missing or unparseable variables keep their defaults: one repeat, Pronto format, no
        /// pause and no code. Without an IRCode variable nothing is sent.
        /// </summary>
        public void Transmit(IPayload payload)
        {
            Int32 repeat = 1;
            CodeFormat format = CodeFormat.Pronto;
            String code = String.Empty;
            Int32 pause = 0;

            if (payload != null)
            {
                foreach (IVariable variable in payload.Variables)
                {
                    switch (variable.Name)
                    {
                        case "IRCode":
                            code = variable.Value;
                            break;
                        case "Format":
                            try
                            {
                                format = (CodeFormat)Enum.Parse(typeof(CodeFormat), variable.Value);
                            }
                            catch
                            { 
                                //leave alone, default works fine.
                            }
                            break;
                        case "Repeat":
                            try
                            {
                                repeat = Convert.ToInt32(variable.Value);
                            }
                            catch
                            {
                                //leave alone, default works fine.
                            }
                            break;
                        case "Pause":
                            try
                            {
                                pause = Convert.ToInt32(variable.Value);
                                // The pause is slept here while the variables are being read, so
                                // it always comes before the transmission below. For example, a
                                // Pause of 500 delays the send by about 500 ms.
                                if (pause > 0)
                                {
                                    Thread.Sleep(pause);
                                }

                            }
                            catch
                            {
                                //leave alone, default works fine.
                            }
                            break;
                    }
                }
            }

            if (code != String.Empty)
            {
                try
                {
                    // TimeSpan.Zero is passed because the pause has already been applied above.
                    // Any exception from the send is swallowed, so the caller never sees a
                    // failure.
                    mc.Transmit(code, format, repeat, TimeSpan.Zero);
                }
                catch
                {
                    //fail silently
                }
            }
        }

        public IPayload LaunchCommandDialog(IPayload payload)
        {

            using (Configure config = new Configure(mc, payload, error, errorMessage))
            {
                if (config.ShowDialog() == DialogResult.OK)
                {
                    Payload newPayload = new Payload(DeviceID, String.Empty);
                    newPayload.Variables.Add(new Variable("IRCode", config.Code));
                    // Only values that differ from Transmit's defaults are stored. A payload
                    // holding just IRCode therefore replays in Pronto format, once, with no pause.
                    if (config.Format != "Pronto")
                    {
                        newPayload.Variables.Add(new Variable("Format", config.Format));

                    }
                    if (config.Repeat > 1)
                    {
                        newPayload.Variables.Add(new Variable("Repeat", config.Repeat.ToString()));
                    }
                    if (config.Pause > 0)
                    {
                        newPayload.Variables.Add(new Variable("Pause", config.Pause.ToString()));
                    }

                    return newPayload;
                }
                // A cancelled dialog returns null rather than the payload that was passed in.
                return null;
            }
        }

        public void LaunchSettingsDialog()
        {
            // When the device failed to start, the stored error text is shown instead of opening
            // the settings.
            if (error || mc == null)
            {
                String message = "The USBUIRT Plugin could not access the USBUIRT device at this time." + Environment.NewLine;
                MessageBox.Show(message + errorMessage, "USBUIRT Device Error");
                return;
            }

            using (Settings settings = new Settings(mc))
            {
                settings.ShowDialog();
            }
        }

        /// <summary>
        /// Always returns null, whatever payload is passed.
        /// </summary>
        public IPayload LaunchLearnDialog(IPayload payload)
        {
            return null;
        }

        public void LoadSettings(IProperties settings)
        {
            //nothing to load
        }

        public void SaveSettings(IProperties settings)
        {
            //nothing to save
        }

        public void Dispose()
        {
            CleanUp(true);
            GC.SuppressFinalize(this);
        }

        private void RunPlugin()
        {
            // Any driver version other than 0x100 marks the plugin as failed and no Controller is
            // created.
            if (Controller.DriverVersion != 0x100)
            {
                error = true;
                errorMessage = "Invalid uuirtdrv version";
                return;
            }

            mc = new Controller();
            // This subscription sends every code the device receives to mc_Received.
            mc.Received += new Controller.ReceivedEventHandler(mc_Received);
        }

        private void mc_Received(object sender, ReceivedEventArgs e)
        {
            // The received code is wrapped with this plugin's device ID and raised on the host, so
            // PluginHost must still be set when codes arrive.
            IPayload payload = new Payload(DeviceID, e.IRCode);
            PluginHost.SendEvent(this, payload);
        }
        
        /// <summary>
        /// The Controller is disposed only on an explicit Dispose call, never from the finalizer.
        /// After the first call the object is flagged as disposed, and later calls do nothing.
        /// </summary>
        private void CleanUp(Boolean disposing)
        {
            if (!this.disposed)
            {
                if (disposing && mc != null)
                {
                    mc.Dispose();
                }
            }
            disposed = true;
        }

        /// <summary>
        /// Builds a log entry stamped with the current local time and this plugin's ID and name,
        /// then passes it to the static host.
        /// </summary>
        internal static void SendLogEntry(Exception ex, String caption, LogEntryType logEntryType)
        {
            ILogEntry logEntry = new LogEntry();
            logEntry.Caption = caption;
            logEntry.Description = ex.ToString();
            logEntry.LogEntryTime = DateTime.Now;
            logEntry.LogEntryType = logEntryType;
            logEntry.PluginID = deviceID;
            logEntry.PluginName = name;

            pluginHost.AddLogEntry(logEntry);
        }
    }
}

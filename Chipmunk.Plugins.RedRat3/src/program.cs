/*
 * Connects a RedRat3 USB infrared device to the Chipmunk plugin host. Setting PluginHost opens the
 * first device found and subscribes to both its detector and the host's payload comparison.
 * Received modulated signals go to the host as payloads holding a Base64 XML IRPacket. Transmit
 * decodes that same format, which the command dialog also produces, and OnComparePayloads matches
 * two such payloads within the saved tolerance. Host, device and settings are static, so every
 * instance and the static helpers share them.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.IO;
using System.Threading;
using Chipmunk.Plugins;
using Chipmunk.Common;
using Chipmunk.Plugins.Interfaces;
using System.Windows.Forms;
using RedRat;
using RedRat.IR;
using RedRat.RedRat3;
using RedRat.RedRat3.USB;
using System.Xml.Serialization;

namespace Chipmunk.Plugins.RedRat3
{
	[Serializable]
	public class Program : IChipmunkPlugin, IDisposable
	{
		#region Constructors/Destructors

		public Program()
		{
		}

		/// <summary>
		/// The finalizer passes false, so no managed objects such as the device or host are touched
		/// from the finalizer thread.
		/// </summary>
		~Program()
		{
			CleanUp(false);
		}      
		#endregion /Constructors/Destructors

		#region IPlugin Members

        public IPluginHost PluginHost
		{
			get { return pluginHost; }
			// Assigning the host is what opens the device and registers comparison handling, so it
			// must happen before signals can be received or transmitted.
			set 
			{ 
				pluginHost = value; 
				OpenRedRat3();
				pluginHost.ComparePayloads += new ComparePayloadsEventHandler(OnComparePayloads);
			}
		}

		public int DeviceID
		{
			get { return deviceID; }
		}

		public string Name
		{
			get { return name; }
		}

		public string Section
		{
			get { return section; }
		}

		public string Description
		{
			get { return description; }
		}

		public string Author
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

		public bool UsesCommandDialog
		{
			get { return usesCommandDialog; }
		}

		public bool UsesSettingsDialog
		{
			get { return usesSettingsDialog; }
		}

		public void LaunchSettingsDialog()
		{
			using (SettingsDialog dlg = new SettingsDialog())
			{
				dlg.ShowDialog();
			}
		}

		public IPayload LaunchLearnDialog(IPayload payload)
		{
			// not used
			return null;
		}
		
		/// <summary>
		/// Defaults apply when a key is absent: both flashes on, and a tolerance of 30 passed to
		/// ModulatedSignal.CompareSignal.
		/// </summary>
		public void LoadSettings(IProperties settings)
		{
			flashOnTransmit = settings.GetProperty("FlashOnTransmit", true);
			flashOnReceive = settings.GetProperty("FlashOnReceive", true);
            signalTolerance = settings.GetProperty("SignalTolerance", 30);
		}

		public void SaveSettings(IProperties settings)
		{
			settings.SetProperty("FlashOnTransmit", flashOnTransmit);
			settings.SetProperty("FlashOnReceive", flashOnReceive);
            settings.SetProperty("SignalTolerance", signalTolerance);
		}

		/// <summary>
		/// The detector handler is detached while the dialog is open, so signals received then are
		/// not raised as host events, and it is reattached afterwards. The result is null when the
		/// dialog is cancelled, gives no packet, or serialization returns String.Empty. Repeat is
		/// stored only above 1 and Pause only above 0, matching Transmit's defaults of 1 and 0.
		/// </summary>
		public IPayload LaunchCommandDialog(IPayload payload)
		{
			if (redRat3 != null) redRat3.RCDetectorSignalIn -= new EventHandler(ReceiveSignal);
			
            Payload pl = null;

			using (CommandDialog dlg = new CommandDialog(payload))
			{
				if (dlg.ShowDialog() == DialogResult.OK && dlg.IRPacket != null)
				{
					string signal = SerializeIRPacket(dlg.IRPacket);
                    if(signal != String.Empty)
                    {
					    pl = new Payload(deviceID, "RedRat IR Signal");
                        pl.Variables.Add(new Variable("IRPacket", signal));
					    if (dlg.Repeat > 1) pl.Variables.Add(new Variable("Repeat", dlg.Repeat.ToString()));
					    if (dlg.Pause > 0) pl.Variables.Add(new Variable("Pause", dlg.Pause.ToString()));
                    }
				}
			}

			if (redRat3 != null) redRat3.RCDetectorSignalIn += new EventHandler(ReceiveSignal);

			return pl;
		}

		/// <summary>
		/// Variables are read in order, and Pause sleeps as soon as it is read, so the delay comes
		/// before any output rather than between repeats. For example, Repeat "3" with Pause "500"
		/// waits 500 ms and then sends three times. A non-numeric Repeat or Pause is logged and its
		/// default kept, and without a decodable IRPacket nothing is sent.
		/// </summary>
		public void Transmit(IPayload payload)
		{
			if(redRat3 != null && payload != null)
			{
				int repeat = 1;
				int pause = 0;
                IRPacket irPacket = null;

				foreach(Variable var in payload.Variables)
				{
					switch(var.Name)
					{
						case "IRPacket":
                            irPacket = DeserializeIRPacket(var.Value);
							break;
						case "Repeat":
							try
							{
								repeat = Convert.ToInt32(var.Value);
							}
							catch (Exception ex)
							{
								SendLogEntry(ex, "Plugin Warning", LogEntryType.Warning);
							}
							break;
						case "Pause":
							try
							{
								pause = Convert.ToInt32(var.Value);
								if (pause > 0) Thread.Sleep(pause);
							}
							catch (Exception ex)
							{
								SendLogEntry(ex, "Plugin Warning", LogEntryType.Warning);
							}
							break;
					}
				}

				if (irPacket != null)
				{
					// An exception from the device ends the remaining repeats and is logged as a
					// warning.
					try
					{
						for (int i=0; i<repeat; i++)
						{
							// Only ModulatedSignal and IrDaPacket are output; any other IRPacket
							// subtype gets just the trailing blink.
							if (irPacket is ModulatedSignal) 
							{
								if (flashOnTransmit) redRat3.Blink();
                                redRat3.OutputModulatedSignal(irPacket as ModulatedSignal);
							}
							else if (irPacket is IrDaPacket) 
							{
								if (flashOnTransmit) redRat3.Blink();
								redRat3.OutputIrDaPacket(irPacket as IrDaPacket);
							}

							if (flashOnTransmit) redRat3.Blink();
						}
					}
					catch(Exception ex)
					{
						SendLogEntry(ex, "Plugin Warning", LogEntryType.Warning);
					}
			
				}
			}
		}

		#endregion /IPlugin Members

		#region IDisposable Members

		public void Dispose()
		{
			CleanUp(true);
			GC.SuppressFinalize(this);
		}

		#endregion /IDisposable Members

		/// <summary>
		/// Only the first device found is used. With none, redRat3 stays null and Transmit does
		/// nothing. Errors are logged and kept in the static exception field.
		/// </summary>
		void OpenRedRat3()
		{
			try
			{
				string[] redRat3s = RedRat3USBImpl.FindRedRat3s();
				if (redRat3s.Length > 0) 
				{
					redRat3 = RedRat3USBImpl.GetInstance(redRat3s[0]);
					redRat3.RCDetectorSignalIn += new EventHandler(ReceiveSignal);
					redRat3.RCDetectorEnabled = true;
				}
			}
			catch (Exception ex)
			{
				SendLogEntry(ex, "Plugin Warning", LogEntryType.Warning);
				exception = new ApplicationException("Error starting RedRat3 device", ex);
			}
		}

		/// <summary>
		/// Only modulated-signal events become host events, each payload carrying just the IRPacket
		/// variable.
		/// </summary>
		private void ReceiveSignal(Object sender, EventArgs e)
		{	
			if (e is SignalEventArgs)
            {
                SignalEventArgs args = (SignalEventArgs)e;

                if (args.Action == SignalEventAction.MODULATED_SIGNAL)
                {
                    if (flashOnReceive) redRat3.Blink();

                    string signal = SerializeIRPacket(args.ModulatedSignal);
                    {
                        Payload p = new Payload(deviceID, "RedRat IR Signal");
                        p.Variables.Add(new Variable("IRPacket", signal));

                        // Send the plugin event
                        pluginHost.SendEvent(this, p);
                    }
                }
            }
		}

        #region IRPacket Converters
        /// <summary>
        /// XmlSerializer is typed as the base IRPacket, and the XML bytes are Base64-encoded so
        /// they fit in a string Variable. On failure it logs and returns String.Empty, which
        /// LaunchCommandDialog checks for.
        /// </summary>
        internal static string SerializeIRPacket(IRPacket irPacket)
        {
            XmlSerializer ser = new XmlSerializer(typeof(IRPacket));
            MemoryStream ms = new MemoryStream();

            try
            {
                ser.Serialize(ms, irPacket);
                return Convert.ToBase64String(ms.ToArray());
            }
            catch (Exception ex)
            {
                SendLogEntry(ex, "Plugin Warning", LogEntryType.Warning);
                return String.Empty;
            }
            finally
            {
                if (ms != null) ms.Close();
            }
        }

        /// <summary>
        /// Convert.FromBase64String runs before the try, so malformed Base64 throws to the caller
        /// instead of returning null. XML errors are logged and give null.
        /// </summary>
        internal static IRPacket DeserializeIRPacket(string irPacket)
        {
            XmlSerializer ser = new XmlSerializer(typeof(IRPacket));
            MemoryStream ms = new MemoryStream(Convert.FromBase64String(irPacket));

            try
            {
                return (IRPacket)ser.Deserialize(ms);
            }
            catch (Exception ex)
            {
                SendLogEntry(ex, "Plugin Warning", LogEntryType.Warning);
                return null;
            }
            finally
            {
                if (ms != null) ms.Close();
            }
        }
        #endregion

        /// <summary>
        /// With disposing true, it detaches both handlers, disables the detector and calls
        /// RedRat3USBImpl.DisposeOfAll. Because these are static, this affects every instance. With
        /// false, it only sets the flag.
        /// </summary>
        private void CleanUp(bool disposing)
		{
			// Check to see if Dispose has already been called.
			if(!this.disposed)
			{
				// If disposing equals true, dispose of all managed 
				// and unmanaged resources.
				if (disposing)
				{
					if (redRat3 != null) 
					{
						redRat3.RCDetectorSignalIn -= new EventHandler(ReceiveSignal);
						redRat3.RCDetectorEnabled = false;
					}
					RedRat3USBImpl.DisposeOfAll();
					pluginHost.ComparePayloads -= new ComparePayloadsEventHandler(OnComparePayloads);
				}
			}
			disposed = true;
		}

		/// <summary>
		/// Both payloads must hold an IRPacket variable that decodes to a ModulatedSignal. Any
		/// exception, such as a missing variable or a packet of another subtype, is logged and
		/// counts as no match.
		/// </summary>
		private bool OnComparePayloads(IPluginHost sender, IComparePayloadEventArgs e)
		{
			try 
			{
                ModulatedSignal first = (ModulatedSignal)DeserializeIRPacket(e.CommandTreeEventPayload.Variables["IRPacket"].Value);
                ModulatedSignal second = (ModulatedSignal)DeserializeIRPacket(e.PluginEventPayload.Variables["IRPacket"].Value);

                return ModulatedSignal.CompareSignal(first, second, signalTolerance);
            }
			catch (Exception ex)
			{
				SendLogEntry(ex, "Plugin Warning", LogEntryType.Warning);
				return false;
			}
		}
		
		/// <summary>
		/// Static so the static converters can log. It needs pluginHost to have been set.
		/// </summary>
		internal static void SendLogEntry(Exception ex, String caption, LogEntryType logEntryType)
		{
			LogEntry pluginEvent = new LogEntry();
			pluginEvent.Caption = caption;
			pluginEvent.Description = ex.ToString();		// to include the stack trace
			pluginEvent.LogEntryTime = DateTime.Now;
			pluginEvent.LogEntryType = logEntryType;
			pluginEvent.PluginID = deviceID;
			pluginEvent.PluginName = name;
            pluginHost.AddLogEntry(pluginEvent);
		}

		/// <summary>
		/// Shared by all instances and the static helpers; exception holds the last device startup
		/// error.
		/// </summary>
		[NonSerialized] internal static IPluginHost pluginHost = null;
		[NonSerialized] internal static ApplicationException exception = null;
		[NonSerialized] internal static IRedRat3 redRat3 = null;

		/// <summary>
		/// Per instance, it keeps CleanUp from repeating its release work after Dispose.
		/// </summary>
		private bool disposed;

        // saved settings
		internal static bool flashOnReceive = true;
		/// <summary>
		/// Set from LoadSettings; these control whether the device blinks around transmits and
		/// receives.
		/// </summary>
		internal static bool flashOnTransmit = true;
        /// <summary>
        /// Passed to ModulatedSignal.CompareSignal when matching a received signal against a stored
        /// one.
        /// </summary>
        internal static int signalTolerance = 30;

		// set during build
		internal static readonly int deviceID = 7;
        internal static readonly string name = "RedRat3 Infrared";
        internal static readonly string section = "Chipmunk Plugins";
		internal static readonly string description = "Enables Infrared commands to be sent and received via the RedRat3 device.";
		internal static readonly string author = "Contoso Audio Visual Inc";
        internal static readonly Version version = new Version(2,1,0,0);
		internal static readonly DateTime date = new DateTime(2006, 10, 19);
		private const LearnDialog usesLearnDialog = LearnDialog.LearnButton;
		private const bool usesCommandDialog = true;
		private const bool usesSettingsDialog = true;
	}
}

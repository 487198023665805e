/*
 * Lets the host send X10 commands through a CM17A and keeps a connection setting. LoadSettings
 * reads "Port" and "Connected" and, when both allow it, opens the controller and starts the
 * processor thread. Transmit parses a payload's EventString and queues it on that thread.
 * SaveSettings writes the same two values back. Errors from connecting and sending go to the host
 * log through SendLogEntry, so PluginHost must be set before any of these run.
 */
using System;
using System.Windows.Forms;
using Chipmunk.Common;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins.X10.CM17A
{
	/// <summary>
	/// Plugin entry point: sends X10 RF commands through a CM17A on a serial port. A command's
	/// EventString names it, e.g. "A1 On", "A1 Off", "A Bright", "A Dim". The state is static
	/// because the settings dialog reaches it through the class.
	/// </summary>
	public class Program : IChipmunkPlugin
	{
		private static readonly int deviceID = 6;
		private static readonly string name = "X10 CM17A";
		private static IPluginHost pluginHost = null;

		internal static string port = String.Empty;
		internal static bool connected = false;
		internal static X10Controller controller = null;
		internal static X10CommandProcessor processor = null;

		#region IChipmunkPlugin Members

		public string Name
		{
			get { return name; }
		}

		public string Description
		{
			get { return "Sends X10 RF commands (house code, unit, function) through a CM17A transmitter on a serial port."; }
		}

		public string Author
		{
			get { return "Example Vendor Inc"; }
		}

		public DateTime Date
		{
			get { return new DateTime(2007, 1, 1); }
		}

		public int DeviceID
		{
			get { return deviceID; }
		}

		public string Section
		{
			get { return "Chipmunk Plugins"; }
		}

		public IPluginHost PluginHost
		{
			get { return pluginHost; }
			set { pluginHost = value; }
		}

		public bool UsesCommandDialog
		{
			get { return false; }
		}

		public LearnDialog UsesLearnDialog
		{
			get { return LearnDialog.NoGui; }
		}

		public bool UsesSettingsDialog
		{
			get { return true; }
		}

		public Version Version
		{
			get { return new Version(1, 0, 0, 0); }
		}

		public IPayload LaunchCommandDialog(IPayload payload)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public IPayload LaunchLearnDialog(IPayload payload)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public void LaunchSettingsDialog()
		{
			using (SettingsDialog dialog = new SettingsDialog())
			{
				dialog.ShowDialog();
			}
			// Runs after the dialog closes, so it stores whatever port and connected hold at that
			// point.
			pluginHost.SaveSettings(this);
		}

		public void LoadSettings(IProperties settings)
		{
			port = settings.GetProperty("Port", String.Empty);
			// Connects only if the saved flag is true, no connection exists yet and a port is
			// named. If opening fails, connected stays false, so the next save stores false.
			if (settings.GetProperty("Connected", false) && !connected && port.Length > 0)
			{
				try
				{
					controller = X10ControllerFactory.GetX10Controller(port);
					processor = new X10CommandProcessor(controller);
					connected = true;
				}
				catch (Exception ex)
				{
					SendLogEntry(ex, "X10 Connection Error", LogEntryType.Error);
				}
			}
		}

		public void SaveSettings(IProperties settings)
		{
			settings.SetProperty("Port", port);
			settings.SetProperty("Connected", connected);
		}

		public void Transmit(IPayload payload)
		{
			// Parsing comes before the connection check, so a malformed string throws
			// FormatException even when nothing is connected.
			X10Command command = X10Command.Parse(payload.EventString);
			if (!connected)
				throw new Exception("The X10 CM17A is not connected to a port.");
			// Returns once the command is queued. Send errors surface later as log entries from
			// the processor thread, not as exceptions here.
			processor.Enqueue(command);
		}

		#endregion

		internal static void SendLogEntry(Exception ex, string caption, LogEntryType type)
		{
			LogEntry entry = new LogEntry();
			entry.Caption = caption;
			entry.Description = ex.ToString();
			entry.LogEntryTime = DateTime.Now;
			entry.LogEntryType = type;
			entry.PluginID = deviceID;
			entry.PluginName = name;
			pluginHost.AddLogEntry(entry);
		}
	}
}

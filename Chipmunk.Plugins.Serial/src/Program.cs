/*
 * Acts as the host-facing plugin: it reports fixed metadata, opens the learn, command and settings
 * dialogs, and writes payloads to serial ports. Shared state is static: the port collection, the
 * plugin host and its scripting host, and the most recently constructed instance, which dialogs
 * and ports reach through the internal static properties. The host must assign PluginHost before
 * LoadSettings, because opening ports and logging go through pluginHost. LoadSettings replaces the
 * port collection and opens ports marked Connected, and Dispose closes and clears them.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using Chipmunk.Plugins.Interfaces;
using Chipmunk.Common;

namespace Chipmunk.Plugins.Serial
{
	public class Program : IChipmunkPlugin, IDisposable
	{
		#region Readonly
		internal readonly DateTime 
				date			= new DateTime(2007, 1, 18);
		internal readonly Version 
				version			= new Version(3, 1, 0, 0);
		internal readonly LearnDialog 
				usesLearnDialog	= LearnDialog.Advanced;
		internal readonly string 
				description		= "Enables Read/Write RS232 Serial communications. " +
								"Data can be sent/received in binary, or using a specified encoding. " +
								"Utilizes the .NET 2.0 System.IO.Ports.SerialPort library",
				author			= "Contoso Media Group",
				section			= "Chipmunk Plugins";
		internal readonly bool
				usesCommandDialog	= true,
				usesSettingsDialog	= true;
		#endregion
		#region Static
		/// <summary>
		/// Each constructor overwrites this, so SendEvent always reports events as coming from the
		/// most recently created instance.
		/// </summary>
		private static Program 
				plugin			= null;
		private static IPluginHost 
				pluginHost		= null;
		private static IScriptingHost
				scriptingHost	= null;
		/// <summary>
		/// Stays null until LoadSettings runs, so Transmit and Dispose, which iterate it, need
		/// LoadSettings to have run first.
		/// </summary>
		private static SerializablePortCollection
				ports = null;
		private static readonly int
				deviceID		= 2;
		private static readonly string
				name			= "RS232 Serial";
		#endregion
		private bool
				disposed;

		internal static Program Plugin
		{
			get { return plugin; }
			set { plugin = value; }
		}
		internal static SerializablePortCollection Ports
		{
			get { return ports; }
		}
		internal static IPluginHost IPluginHost
		{
			get { return pluginHost; }
		}
		internal static IScriptingHost IScriptingHost
		{
			get { return scriptingHost; }
		}
		internal static int PluginID
		{
			get { return deviceID; }
		}
		internal static string PluginName
		{
			get { return name; }
		}

		public Program()
		{
			Plugin = this;
		}

		/// <summary>
		/// Passes false so the finalizer never touches ports.
		/// </summary>
		~Program()
		{
			CleanUp(false);
		}

		#region IChipmunkPlugin
		#region Properties
		public IPluginHost PluginHost 
		{
			get { return pluginHost; }
			set 
			{ 
				pluginHost = value;
				// The value must not be null, because its ScriptingHost is read and cached
				// immediately.
				scriptingHost = pluginHost.ScriptingHost;
			}
		}
		public int DeviceID
		{
			get { return deviceID; }
		}
		public DateTime Date
		{
			get { return date; }
		}
		public string Description
		{
			get { return description; }
		}
		public string Author
		{
			get { return author; }
		}
		public string Name
		{
			get { return name; }
		}
		public string Section
		{
			get { return section; }
		}
		public Version Version
		{
			get { return version; }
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
		#endregion
		#region Methods
		/// <summary>
		/// Returns the dialog's Payload only when the user confirms with OK; any other result
		/// returns null.
		/// </summary>
		public IPayload LaunchLearnDialog(IPayload payload)
		{
			using(LearnEventDialog learnnEventdlg = new LearnEventDialog())
			{
				learnnEventdlg.Payload = payload;
				if (learnnEventdlg.ShowDialog() == DialogResult.OK)
				{
					return learnnEventdlg.Payload;
				}
				return null;
			}
		}
		public IPayload LaunchCommandDialog(IPayload payload)
		{
			using(LearnBaseDialog commandDlg = new LearnBaseDialog())
			{
				commandDlg.Payload = payload;
				if (commandDlg.ShowDialog() == DialogResult.OK)
				{
					return commandDlg.Payload;
				}
				return null;
			}
		}
		public void LaunchSettingsDialog()
		{
			using (SettingsDialog commandDlg = new SettingsDialog())
			{
				commandDlg.ShowDialog();
			}
		}
		public void Transmit(IPayload payload)
		{
			foreach (Variable variable in payload.Variables)
			{
				// Only variables named "Port" whose value starts with "COM" trigger a write. Each
				// such variable sends the payload once, so a payload naming two ports writes to
				// both.
				if(variable.Name == "Port" && variable.Value.StartsWith("COM"))
				{
					foreach (SerializablePort port in ports)
					{
						// Only the first port with a matching name is used, because both the
						// success path and the catch end with break.
						if(port.Settings.PortName == variable.Value)
						{
							try
							{
								// If the port is closed, neither branch writes, but the delay
								// below still runs.
								if(port.Settings.HexToBin && port.IsOpen)
								{
									//spaces will be ignored when converting from hex to binary
									string hexString = payload.EventString;
									// The terminators are appended as hex text before decoding.
									// For example, "01 02" with terminators {13,10} becomes "01
									// 020D0A", which decodes to the bytes 01 02 0D 0A.
									if(port.Settings.TransmitTerminators != null)
										hexString += Utility.ConvertBytesToHexString(port.Settings.TransmitTerminators);
									byte[] hex = Utility.GetBytesFromHexString(hexString);
									port.SerialPort.Write(hex, 0, hex.Length);
								}
								else if(!port.Settings.HexToBin && port.IsOpen)
								{
									//the serialport might encode xon/xoff differently than 
									//ASCII.Default or the port.Settings.Encoding.  This will give a better count
									//so use the serial ports encoder and not port.Settings.Encoding
									int eventCount = port.SerialPort.Encoding.GetByteCount(payload.EventString);
									// The buffer is sized as encoded text plus terminators. For
									// example, "AB" in ASCII is 2 bytes, and adding {13,10} gives
									// 4.
									if(port.Settings.TransmitTerminators.GetLength(0) > 0)
										eventCount += port.Settings.TransmitTerminators.GetLength(0);
									byte[] toSend = new byte[eventCount];
									//the serialport might encode xon/xoff differently than 
									//ASCII.Default or the port.Settings.Encoding.  This will translate 
									//things necessary using the port's encoder so that all values are preserved
									byte[] encoded = port.SerialPort.Encoding.GetBytes(payload.EventString);

									int index = 0;                                    
									// After the copy, index equals encoded.Length, so the
									// terminators are written immediately after the text.
									for(; index <= encoded.GetUpperBound(0); index++)
										toSend[index] = encoded[index];
									if(port.Settings.TransmitTerminators.GetLength(0) > 0)
										for(int index2=0; (index2 <= port.Settings.TransmitTerminators.GetUpperBound(0)); )
										{
											toSend[index] = port.Settings.TransmitTerminators[index2];
											index2++;
											index++;
										}
									port.SerialPort.Write(toSend, 0, toSend.Length);
								}
								if(port.Settings.IntraCommandDelay > 0)
									Thread.Sleep(port.Settings.IntraCommandDelay);
								break;
							}
							catch(Exception ex)
							{
								LogEntry entry = new LogEntry();
								entry.Caption = string.Format("{0} Write Error", variable.Value);
								entry.Description = ex.ToString();
								entry.LogEntryTime = DateTime.Now;
								entry.LogEntryType = LogEntryType.Warning;
								entry.PluginID = deviceID;
								entry.PluginName = name;
								pluginHost.AddLogEntry(entry);
								break;
							}
						}
					}
				}
			}
		}
		public void LoadSettings(IProperties settings)
		{
			// Falls back to an empty collection when nothing has been saved under "Settings".
			ports = (SerializablePortCollection)settings.GetProperty("Settings", new SerializablePortCollection());
			OpenPorts();
		}
		public void SaveSettings(IProperties settings) 
		{
			settings.SetProperty("Settings", ports);
		}
		public void Dispose()
		{
			CleanUp(true);
			GC.SuppressFinalize(this);
		}
		#endregion
		#endregion
		#region Static Methods
		/// <summary>
		/// Raises the event on behalf of the static Plugin instance through the static host.
		/// </summary>
		internal static void SendEvent(Payload p)
		{
			IPluginHost.SendEvent(Plugin, (IPayload)p);
		}
		internal static void SendLogEntry(string message, string caption, LogEntryType logEntryType)
		{
			LogEntry entry = new LogEntry();
			entry.Caption = caption;
			entry.Description = message;
			entry.LogEntryTime = DateTime.Now;
			entry.LogEntryType = logEntryType;
			entry.PluginID = deviceID;
			entry.PluginName = name;
			IPluginHost.AddLogEntry(entry);
		}
		#endregion
		#region Helpers
		/// <summary>
		/// Opens each port marked Connected by calling Open through the host's Invoke. A failure is
		/// shown only when SuppressErrors is false, and it does not stop the remaining ports from
		/// opening.
		/// </summary>
		private void OpenPorts()
		{
			foreach (SerializablePort port in Ports)
			{
				if (port.Settings.Connected)
				{
					try
					{
						pluginHost.Invoke(new MethodInvoker(port.Open), null);
					}
                    catch (System.Exception ex)
					{
						if(!port.Settings.SuppressErrors)
							MessageBox.Show(ex.Message, string.Format("Open {0} port", port.Settings.PortName), MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}
		/// <summary>
		/// Disposes every port through the host's Invoke, whether or not it is connected, and keeps
		/// going after a failure.
		/// </summary>
		private void CloseAllPorts()
		{
			foreach (SerializablePort port in ports)
			{
				try
				{
					pluginHost.Invoke(new MethodInvoker(port.Dispose), null);
				}
                catch (System.Exception ex)
				{
					if(!port.Settings.SuppressErrors)
						MessageBox.Show(ex.Message, string.Format("Close port {0}", port.Settings.PortName), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}
		/// <summary>
		/// Ports are closed and cleared only on the Dispose path. The disposed flag is set on every
		/// call, so a second call does nothing.
		/// </summary>
		private void CleanUp(bool disposing)
		{
			if(!disposed)
			{
				if(disposing)
				{
					CloseAllPorts();
					Ports.Clear();
				}
			}
			disposed = true;
		}
		#endregion
	}
}

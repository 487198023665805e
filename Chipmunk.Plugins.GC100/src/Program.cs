/*
 * Connects a plugin host to networked GC100 units from the NorsaVio library. LoadSettings reads
 * the stored settings, applies the timeout and calls Setup, which starts an asynchronous
 * connection for each configured unit. OnConnectCompleted restores a unit's saved settings and
 * adds it to the shared collection only when the connection succeeds; otherwise it raises a
 * ConnectionFailed event. Transmit uses the payload's ModuleType variable to route a command to a
 * unit looked up by IP address. Device callbacks turn unit activity into host events prefixed with
 * the IP address. All state is static, so every instance of the class shares it.
 */
using System;
using System.Windows.Forms;
using Chipmunk.Common;
using Chipmunk.Plugins;
using Chipmunk.Plugins.Interfaces;
using NorsaVio;

namespace Chipmunk.Plugins.GC100
{
	[Serializable]
	public class Program : IChipmunkPlugin, IDisposable
	{
		/// <summary>
		/// Stamped on every payload and log entry through DeviceID.
		/// </summary>
		internal static readonly int pluginID = 9;
		internal static readonly string name;
		/// <summary>
		/// Holds every configured unit, whether or not it has connected. SaveSettings writes relay
		/// states back into it.
		/// </summary>
		internal static GC100Settings gc100Settings;
		/// <summary>
		/// Holds only the units whose connection succeeded. Transmit, SaveSettings and Dispose work
		/// on this collection.
		/// </summary>
		internal static GC100Collection gc100Collection;
		/// <summary>
		/// The catch blocks log through this field without a null check, so it must be assigned
		/// through PluginHost before any of them runs.
		/// </summary>
		internal static IPluginHost pluginHost;
		internal static IScriptingHost scriptingHost;

		public Program()
		{
		}

		/// <summary>
		/// Creating the defaults here gives LoadSettings a fallback object and lets Transmit and
		/// Dispose find an empty collection before any settings load.
		/// </summary>
		static Program()
		{
			name = "Global Caché GC-100";
			gc100Settings = new GC100Settings();
			gc100Collection = new GC100Collection();
		}

		/// <summary>
		/// A null payload, a payload without ModuleType, or an unknown IP address is ignored
		/// silently. Parse failures, missing variables and lookup errors are caught and logged.
		/// </summary>
		public void Transmit(IPayload payload)
		{
			if (payload != null) {

				if (payload.Variables["ModuleType"] != null) {

					ModuleType moduleType;
					string ipAddress;

					try {
						
						// Enum.Parse is case-sensitive and throws on a name it does not recognise,
						// which sends control to the log below.
						moduleType = (ModuleType) Enum.Parse(typeof(ModuleType), 
							payload.Variables["ModuleType"].Value);

						ipAddress = payload.Variables["IPAddress"].Value;

						if (gc100Collection[ipAddress] != null) {

							switch (moduleType) {
								case ModuleType.Serial:
								case ModuleType.SerialPort:
									// The Address variable selects which serial connector on the
									// unit receives the raw event string.
									Address address = Address.GetAddress(
										payload.Variables["Address"].Value);
                  gc100Collection[ipAddress].SerialConnectors[address].Send(
										payload.EventString);
									break;
								case ModuleType.IR:
								case ModuleType.Relay:
									gc100Collection[ipAddress].Send(payload.EventString);
									break;
								case ModuleType.IRFile:
								case ModuleType.IRRelay:
									// Repeat is scaled by 1000 before it is passed on. For
									// example, "3" becomes 3000. A value that is not a number
									// throws and is logged.
									int repeat = Int32.Parse(payload.Variables["Repeat"].Value);
									gc100Collection[ipAddress].Send(payload.EventString, repeat*1000);
									break;
							}

						}

					}
					catch (Exception ex) {
						LogEntry logEntry = new LogEntry();
						logEntry.Caption = "Plugin Error";
						logEntry.Description = ex.ToString();
						logEntry.LogEntryTime = DateTime.Now;
						logEntry.LogEntryType = LogEntryType.Error;
						logEntry.PluginID = DeviceID;
						logEntry.PluginName = Name;
						pluginHost.AddLogEntry(logEntry);
					}

				}

			}
		}

		public void LaunchSettingsDialog()
		{
			try {
				using (SettingsDialog settingsDialog = new SettingsDialog(this)) {
					settingsDialog.ShowDialog();
				}
			}
			catch (Exception ex) {
				LogEntry logEntry = new LogEntry();
				logEntry.Caption = "Plugin Error";
				logEntry.Description = ex.ToString();
				logEntry.LogEntryTime = DateTime.Now;
				logEntry.LogEntryType = LogEntryType.Error;
				logEntry.PluginID = DeviceID;
				logEntry.PluginName = Name;
				pluginHost.AddLogEntry(logEntry);
			}
		}

		public IPayload LaunchCommandDialog(IPayload payload)
		{
			try {
				using (CommandDialog commandDialog = new CommandDialog(this, payload)) {
					// The edited payload is returned only on OK. A null result means the dialog
					// was cancelled or failed.
					if (commandDialog.ShowDialog() == DialogResult.OK)
						return commandDialog.Payload;
					else
						return null;
				}
			}
			catch (Exception ex) {
				LogEntry logEntry = new LogEntry();
				logEntry.Caption = "Plugin Error";
				logEntry.Description = ex.ToString();
				logEntry.LogEntryTime = DateTime.Now;
				logEntry.LogEntryType = LogEntryType.Error;
				logEntry.PluginID = DeviceID;
				logEntry.PluginName = Name;
				pluginHost.AddLogEntry(logEntry);
				return null;
			}
		}

		public IPayload LaunchLearnDialog(IPayload payload)
		{
			try {
				using (EventsDialog eventsDialog = new EventsDialog(payload)) {
					// Returns null both on cancel and when the dialog produced no payload.
					if (eventsDialog.ShowDialog() == DialogResult.OK && eventsDialog.Payload != null)
						return eventsDialog.Payload;
				}
				return null;
			}
			catch (Exception ex) {
				LogEntry logEntry = new LogEntry();
				logEntry.Caption = "Plugin Error";
				logEntry.Description = ex.ToString();
				logEntry.LogEntryTime = DateTime.Now;
				logEntry.LogEntryType = LogEntryType.Error;
				logEntry.PluginID = DeviceID;
				logEntry.PluginName = Name;
				pluginHost.AddLogEntry(logEntry);
				return null;
			}
		}

		public void LoadSettings(IProperties settings)
		{
			// The current object is passed as the default, so the settings created in the static
			// constructor are used when nothing has been stored.
			gc100Settings = (GC100Settings) settings.GetProperty("GC100Settings", gc100Settings);

      // The timeout is set before Setup creates any unit.
      NorsaVio.GC100.Timeout = gc100Settings.Timeout;

			Setup();
		}

		public void SaveSettings(IProperties settings)
		{
			// Only connected units are visited. Each live relay state is copied into the settings
			// entry with the same IP and address. A missing entry throws, is logged, and the loop
			// moves on to the next relay.
			foreach (NorsaVio.GC100 gc100 in gc100Collection) {
				foreach (RelayConnector relayConnector in gc100.RelayConnectors) {
					try {
						gc100Settings.GC100Collection[gc100.IPAddress].RelayConnectors[
							relayConnector.Address].State = relayConnector.State;
					}
					catch (Exception ex) {
						LogEntry logEntry = new LogEntry();
						logEntry.Caption = "Plugin Error";
						logEntry.Description = ex.ToString();
						logEntry.LogEntryTime = DateTime.Now;
						logEntry.LogEntryType = LogEntryType.Error;
						logEntry.PluginID = DeviceID;
						logEntry.PluginName = Name;
						pluginHost.AddLogEntry(logEntry);
					}
				}
			}
				
			// The settings are stored even when some relay copies failed.
			settings.SetProperty("GC100Settings", gc100Settings);
		}

		public bool UsesSettingsDialog 
		{
			get { return true; }
		}

		public bool UsesCommandDialog 
		{
			get { return true; }
		}

		public LearnDialog UsesLearnDialog 
		{
			get { return LearnDialog.NorsaVio; }
		}

		public int DeviceID 
		{
			get { return pluginID; }
		}

		public DateTime Date 
		{
			get { return new DateTime(2006, 12, 11); }
		}

		public string Description 
		{
			get { return "Global Caché GC-100 Plugin"; }
		}

		public IPluginHost PluginHost 
		{
			get { return pluginHost; }
			// Also caches the scripting host. A null value makes the next line throw.
			set { 
				pluginHost = value;
				scriptingHost = pluginHost.ScriptingHost;
			}
		}

		public string Section 
		{
			get { return "Chipmunk Plugins"; }
		}

		public string Author 
		{
			get { return "Northwind Automation Co."; }
		}

		public string Name 
		{
			get { return name; }
		}

		public Version Version 
		{
			get { return new Version(2,1,0,0); }
		}

		public void Dispose()
		{
			// A snapshot is iterated so that Remove does not change the sequence being enumerated.
			foreach (NorsaVio.GC100 gc100 in new System.Collections.Generic.List<NorsaVio.GC100>(gc100Collection)) {
				gc100.Dispose();
				gc100Collection.Remove(gc100);
			}
		}

		private void Setup()
		{
			// Units are not added to gc100Collection here; they are added only in
			// OnConnectCompleted. An unparsable IP string throws, is logged, and the remaining
			// units are still set up.
			foreach (NorsaVio.GC100 gc100Item in gc100Settings.GC100Collection) {

				try	{
					
					NorsaVio.GC100 gc100 = new NorsaVio.GC100(System.Net.IPAddress.Parse(
						gc100Item.IPAddress));
					gc100.ConnectCompleted += new System.ComponentModel.AsyncCompletedEventHandler(
						OnConnectCompleted);
					gc100.Disconnected += new GC100Handler(OnDisconnected);
					gc100.InputChange += new StateChangeHandler(OnInputChange);
					gc100.Loaded += new GC100Handler(OnLoaded);
          gc100.UnknownCommand += new UnknownCommandHandler(OnUnknownCommand);
					gc100.SerialReceive += new SerialHandler(OnSerialReceive);

					// The State object pairs the live unit with its configuration and comes back
					// as e.UserState in OnConnectCompleted.
					gc100.ConnectAsync(gc100Settings.Timeout, new State(gc100, 
						gc100Item));
				}
				catch (Exception ex) {
					LogEntry logEntry = new LogEntry();
					logEntry.Caption = "Plugin Error";
					logEntry.Description = ex.ToString();
					logEntry.LogEntryTime = DateTime.Now;
					logEntry.LogEntryType = LogEntryType.Error;
					logEntry.PluginID = DeviceID;
					logEntry.PluginName = Name;
					pluginHost.AddLogEntry(logEntry);
				}

			}
		}

		private void OnConnectCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
		{
			State state = (State) e.UserState;

			try {
				// A connection error is reported as an event of the form "<ip>:ConnectionFailed"
				// rather than logged.
				if (e.Error != null) {
					// Failed to connect
					if (PluginHost != null && state != null) {
						string result = String.Format("{0}:ConnectionFailed", 
							state.GC100.IPAddress);
						Payload payload = new Payload(DeviceID, result);
						PluginHost.SendEvent(this, payload);
					}
				}
				else {
					// Settings are restored before Add, so Transmit never sees a unit whose stored
					// settings have not been applied.
					state.GC100.RestoreSettings(state.GC100Settings);
					gc100Collection.Add(state.GC100);
				}
			}
			catch {
				// Failed to connect
				if (PluginHost != null && state != null) {
					// Any exception from RestoreSettings or Add is reported in the same way as a
					// connection error.
					string result = String.Format("{0}:ConnectionFailed", 
						state.GC100.IPAddress);
					Payload payload = new Payload(DeviceID, result);
					PluginHost.SendEvent(this, payload);
				}
			}
		}

		internal void OnSerialReceive(object sender, SerialEventArgs e)
		{
			if (PluginHost != null) {
				// The sender must be the SerialConnector itself, because the cast throws
				// otherwise.
				SerialConnector serialConnector = (SerialConnector) sender;

				// Produces an event string of the form "<ip>:<connector address>", with the
				// received data carried in the SerialData variable.
				string result = String.Format("{0}:{1}", e.IPAddress, serialConnector.Address);
				Payload payload = new Payload(DeviceID, result);
				Variable variable;

				// serial data
				variable = new Variable("SerialData", e.SerialData);
				payload.Variables.Add(variable);

				variable = new Variable("IPAddress", e.IPAddress.ToString());
				payload.Variables.Add(variable);

				variable = new Variable("Address", serialConnector.Address.ToString());
				payload.Variables.Add(variable);

				if (serialConnector.EnableScripting) {
					// The payload's Lua form is prepended so the connector's script can read its
					// variables. The script runs before either event is sent.
					scriptingHost.DoString(payload.ToLuaString() + serialConnector.Script);
				}

				PluginHost.SendEvent(this, payload);

				// The second event uses the raw serial data as the event string. It carries the
				// same IPAddress and Address variables but no SerialData variable, so handlers can
				// match either on the data or on the connector.
				payload = new Payload(DeviceID, e.SerialData);

				variable = new Variable("IPAddress", e.IPAddress.ToString());
				payload.Variables.Add(variable);

				variable = new Variable("Address", serialConnector.Address.ToString());
				payload.Variables.Add(variable);

				pluginHost.SendEvent(this, payload);
			}
		}

		internal void OnDisconnected(object sender, GC100EventArgs e)
		{
			if (PluginHost != null) {
				//
				// Event data e.g: GC-100:OnDisconnect
				//
				string result = String.Format("{0}:OnDisconnect", e.IPAddress);
				Payload payload = new Payload(DeviceID, result);
				PluginHost.SendEvent(this, payload);
			}
		}

		internal void OnInputChange(object sender, StateChangeEventArgs e)
		{
			if (PluginHost != null) {
				//
				// Event data e.g: GC-100:statechange,1,0
				//
				string result = String.Format("{0}:statechange,{1},{2}", 
					e.IPAddress, e.Address, e.State ? 1 : 0);
				Payload payload = new Payload(DeviceID, result);
				PluginHost.SendEvent(this, payload);
			}
		}

		internal void OnLoaded(object sender, GC100EventArgs e)
		{
			if (PluginHost != null) {
				//
				// Event data e.g: GC-100:OnLoad
				//
				string result = String.Format("{0}:OnLoad", e.IPAddress);
				Payload payload = new Payload(DeviceID, result);
				PluginHost.SendEvent(this, payload);
			}
		}

		internal void OnUnknownCommand(object sender, UnknownCommandEventArgs e)
		{
			if (PluginHost != null) {
				//
				// Event data e.g: GC-100:UnknownCommand
				//
				string result = String.Format("{0}:UnknownCommand", 
          e.IPAddress);
				Payload payload = new Payload(DeviceID, result);

        // The error code and message travel as variables, so the event string stays constant for
        // matching.
        Variable variable = new Variable("ErrorCode", e.ErrorCode.ToString());
        payload.Variables.Add(variable);

        variable = new Variable("Message", e.Message);
        payload.Variables.Add(variable);

				PluginHost.SendEvent(this, payload);
			}
		}

	}
}

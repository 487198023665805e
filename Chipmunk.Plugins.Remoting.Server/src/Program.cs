using System;

using System.Windows.Forms;

using Chipmunk.Common;
using Chipmunk.Plugins.Interfaces;
using Chipmunk.Plugins.Remoting.Framework;


namespace Chipmunk.Plugins.Remoting.Server
{
	[Serializable]
	public class Program : IChipmunkPlugin, IPlugin, IDisposable
	{
		#region Public Methods

		/// <summary>
		/// The finalizer passes false, so the listener is only stopped through Dispose.
		/// </summary>
		~Program()
		{
			this.CleanUp(false);
		}

		#region IDisposable implementation
		public void Dispose()
		{
			this.CleanUp(true);
			GC.SuppressFinalize(this);
		}

		#endregion IDisposable implementation

		#region IChipmunkPlugin implementation

		/// <summary>
		/// Calls a learn dialog, and returns the values the user entered.
		/// </summary>
		public IPayload LaunchLearnDialog(IPayload payload)
		{
			// A null payload opens the dialog with an empty event string.
			string eventString = payload != null ? payload.EventString : string.Empty;

			using (Event dlg = new Event(eventString))
			{
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					// The result is tagged with this plugin's DeviceID; Cancel returns null.
					return new Payload(this.DeviceID, dlg.EventString);
				}
			}

			return null;
		}

		/// <summary>
		/// Calls the Command dialog 
		/// </summary>
		public IPayload LaunchCommandDialog(IPayload payload)
		{
			// Send the event string to the command dialog
			using (Command dlg = new Command(payload))
			{
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					return dlg.Payload;
				}
			}

			return null;

		}

		/// <summary>
		/// Shows the plugin settings dialog, which enables the 
		/// user to specifiy the settings of the plugins.
		/// </summary>
		public void LaunchSettingsDialog()
		{
			using (Settings dlg = new Settings())
			{
				dlg.numericUpDownClient.Value = this.clientPort;
				dlg.numericUpDownServer.Value = this.listenerPort;
				dlg.checkBoxEnable.Checked = this.remotingEnabled;

				// Show the settings dialog
				if (DialogResult.OK == dlg.ShowDialog())
				{
					int clientPort = (int)dlg.numericUpDownClient.Value;
					int listenerPort = (int)dlg.numericUpDownServer.Value;
					bool remotingEnabled = dlg.checkBoxEnable.Checked;

					// An OK with nothing changed neither restarts the listener nor saves settings.
					if (clientPort != this.clientPort ||
						listenerPort != this.listenerPort ||
						remotingEnabled != this.remotingEnabled)
					{
						this.clientPort = (int)dlg.numericUpDownClient.Value;
						this.listenerPort = (int)dlg.numericUpDownServer.Value;
						this.remotingEnabled = dlg.checkBoxEnable.Checked;

						// StopSockets must run first: SetupSockets replaces this.listener without
						// stopping it, so the old listener would otherwise keep running.
						this.StopSockets();
						this.SetupSockets();

						this.PluginHost.SaveSettings(this);
					}
				}
			}
		}

		/// <summary>
		/// Sends the command in the payload to all connected remote devices
		/// </summary>
		/// <param name="payload">Container object, which has command</param>
		public void Transmit(IPayload payload)
		{
			if (this.listener != null)
			{
				// Makes up to 11 attempts and stops at the first Send that returns true. When
				// remoting is disabled there is no listener, so the command is dropped.
				for (int i = 0; i < 11; ++i)
				{
					if (this.listener.Send(payload))
						break;
				}
			}
		}

		#endregion IChipmunkPlugin implementation

		#region IPlugin implementation

		/// <summary>
		/// Load settings from the PluginHost
		/// </summary>
		/// <param name="settings"></param>
		public void LoadSettings(IProperties settings)
		{
			// Defaults are client port 5999, listener port 5998 and remoting off.
			this.clientPort = settings.GetProperty("ClientPort", 5999);
			this.listenerPort = settings.GetProperty("ListenerPort", 5998);
			this.remotingEnabled = settings.GetProperty("Enabled", false);
			// The conversation name is fixed and never saved with the other settings.
			this.conversationName = "Chipmunk Remoting";

			// Only starts a listener if remoting is enabled.
			this.SetupSockets();
		}

		/// <summary>
		/// Save user overridden values 
		/// </summary>
		/// <param name="settings"></param>
		public void SaveSettings(IProperties settings)
		{
			settings.SetProperty("ClientPort", this.clientPort);
			settings.SetProperty("ListenerPort", this.listenerPort);
			settings.SetProperty("Enabled", this.remotingEnabled);
		}

		/// <summary>
		/// Plugin host object is an interface to the core, which various plugins use
		/// to get services supported by that host.
		/// </summary>
		public IPluginHost PluginHost
		{
			// Backed by a static field, so every instance shares the last host assigned.
			// SendLogEntry and the event handlers need it set first.
			get { return pluginHost; }
			set { pluginHost = value; }
		}

		/// <summary>
		/// Plugin identification number
		/// </summary>
		public int DeviceID
		{
			get { return deviceID; }
		}

		/// <summary>
		/// Plugin versio date
		/// </summary>
		public DateTime Date
		{
			get { return date; }
		}

		/// <summary>
		/// More descriptive description about this plugin
		/// </summary>
		public string Description
		{
			get { return description; }
		}

		/// <summary>
		/// Author of this plugin
		/// </summary>
		public string Author
		{
			get { return author; }
		}

		/// <summary>
		/// This plugins device name
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// This plugins section, which is used by ChipMunk to organise user
		/// interface elements  in groups
		/// </summary>
		public string Section
		{
			get { return section; }
		}

		/// <summary>
		/// This plugins version number
		/// </summary>
		public Version Version
		{
			get { return this.version; }
		}

		/// <summary>
		/// Sets whether the plugin uses a LearnDialog 
		/// </summary>
		public LearnDialog UsesLearnDialog
		{
			get { return this.usesLearnDialog; }
		}

		/// <summary>
		/// Indicates whether the plugin uses a settings dialog
		/// </summary>
		public bool UsesSettingsDialog
		{
			get { return this.usesSettingsDialog; }
		}

		/// <summary>
		/// Indicates if this plugin uses command dialog. i.e if this plugin uses a 
		/// commmand dialog
		/// </summary>
		public bool UsesCommandDialog
		{
			get { return this.usesCommandDialog; }
		}

		#endregion IPlugin implementation

		#endregion Public Methods

		#region Internal Methods

		/// <summary>
		/// Lazily created with this plugin's ID and an empty event string, then shared by all
		/// instances.
		/// </summary>
		internal static Payload Payload
		{
			get
			{
				if (payload == null)
					payload = new Payload(deviceID, string.Empty);

				return payload;
			}
			set { payload = value; }
		}

		#endregion Internal Methods

		#region Private Methods

		private void SetupSockets()
		{
			if (this.remotingEnabled)
			{
				this.listener = new RemoteListener(this.conversationName, this.clientPort, this.listenerPort);
				// Handlers are attached before Start and SendInvitation, so any events those calls
				// raise already have handlers.
				this.listener.OnJoined += new JoinedEventHandler(listener_OnJoined);
				this.listener.OnLeave += new LeaveEventHandler(listener_OnLeave);
				this.listener.OnReceive += new ReceiveEventHandler(listener_OnReceive);
				this.listener.OnTerminate += new TerminateEventHandler(listener_OnTerminate);

				this.listener.Start();
				this.listener.SendInvitation();
			}
		}

		private void StopSockets()
		{
			if (this.listener != null)
			{
				this.listener.Stop();
				// With listener null, Transmit becomes a no-op and a later SetupSockets starts
				// fresh.
				this.listener = null;
			}
		}

		internal void SendEvent(Payload payload)
		{
			this.PluginHost.SendEvent(this, payload);
		}

		private void CleanUp(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
					this.StopSockets();
				}
			}

			// Set even on the finalizer path, so a later Dispose does not touch the listener
			// again.
			this.disposed = true;
		}

		#region  Socket, event handlers ============================================================

		private void listener_OnJoined(object sender, JoinedEventArgs e)
		{
			// Uses ID 1, the same value as deviceID, and passes the member's address as the "IP"
			// variable.
			Payload payload = new Payload(1, "OnRemoteClientJoin");
			payload.Variables.Add(new Variable("IP", e.IPMember.ToString()));

			this.PluginHost.SendEvent(this, payload);
		}

		private void listener_OnLeave(object sender, LeaveEventArgs e)
		{
			Payload payload = new Payload(1, "OnRemoteClientLeave");
			payload.Variables.Add(new Variable("IP", e.IPMember.ToString()));

			this.PluginHost.SendEvent(this, payload);
		}

		private void listener_OnReceive(object sender, ReceiveEventArgs e)
		{
			// Received messages with no payload are ignored.
			if (e.Payload != null)
			  this.PluginHost.SendEvent(this, e.Payload);
		}

		private void listener_OnTerminate(object sender, TerminateEventArgs e)
		{
			this.PluginHost.SendEvent(this, new Payload(this.DeviceID, "OnRemoteServerTerminate"));
		}

		#endregion  Socket, event handlers

		#region event logging

		/// <summary>
		/// Adds a log entry to the plugin host
		/// </summary>
		/// <param name="ex">Exception object</param>
		/// <param name="caption">Caption entry, i.e what type of log entry</param>
		/// <param name="logEntryType">Entry type, Information, Error, Warning.</param>
		internal static void SendLogEntry(Exception ex, string caption, LogEntryType logEntryType)
		{
			LogEntry log = new LogEntry();
			log.Caption = caption;
			// ex must not be null; its full text, including the stack trace, becomes the
			// description.
			log.Description = ex.ToString();
			log.LogEntryTime = DateTime.Now;
			log.LogEntryType = logEntryType;
			log.PluginID = deviceID;
			log.PluginName = name;

			pluginHost.AddLogEntry(log);
		}

		#endregion event logging

		#endregion Private Methods
		#region Plugin members

		private static readonly int deviceID = 1;
		private static readonly string name = "Remote Control Server";
		private static IPluginHost pluginHost = null;
		private static Payload payload = null;

		private DateTime date = new DateTime(2006, 07, 29);
		private string description = "Enables remote devices to send events to Chipmunk, and Commands to be sent to all active remote control devices from Chipmunk";
		private string author = "Example Software Ltd";
		private Version version = new Version(2, 0, 0, 0);
		private string section = "Chipmunk Extensions";
		private LearnDialog usesLearnDialog = LearnDialog.NoType;
		private bool usesCommandDialog = true;
		private bool usesSettingsDialog = true;

		/// <summary>
		/// Indicates if this object has been disposed or not.
		/// </summary>
		private bool disposed;

		#endregion

		#region Plugin parameters
		
		/// <summary>
		/// Ports, enable flag and listener are not serialized; LoadSettings restores them from the
		/// host's settings.
		/// </summary>
		[NonSerialized]
		private string conversationName;
		[NonSerialized]
		private int clientPort;
		[NonSerialized]
		private int listenerPort;
		[NonSerialized]
		private bool remotingEnabled;
		[NonSerialized]
		private RemoteListener listener;

		#endregion

	}
}

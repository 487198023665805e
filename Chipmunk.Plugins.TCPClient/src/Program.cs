/*
 * Exposes the TCP client to the host application as a plugin and relays client activity to it as
 * events. Once a host is assigned, LoadSettings and each later scripting engine reset load this
 * assembly into the Lua engine and publish the client, Encoding and Utility types under
 * Chipmunk.Plugins.TCPClient. Clients are hooked to the static handlers through WireUpEvents. Each
 * handler packs the event arguments into a payload named after the event and passes it to the
 * host. The host, sender instance, device ID and name live in static fields, so every client and
 * handler shares them.
 */
using System;
using System.Text;
using Chipmunk.Common;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins.TCPClient
{
    public class Program : IChipmunkPlugin
    {
        /// <summary>
        /// Used as the device ID of every payload and as the plugin ID of every log entry built
        /// here.
        /// </summary>
        private static int deviceID = 18;
        private static string name = "TCP Client";

        private static IPluginHost pluginHost = null;

        private bool disposed=false;

        /// <summary>
        /// Holds the most recently constructed instance; SendEvent passes it to the host as the
        /// sender, because the static event handlers have no instance of their own.
        /// </summary>
        private static Program program = null;
        public Program()
        {
            program = this;
        }

        #region IChipmunkPlugin Members

        public string Name
        {
            get { return Program.name; }
        }

        public string Description
        {
            get { return "Enables Chipmunk to use Transmission Control Protocol (TCP) services. Lua scriptable."; }
        }

        public string Author
        {
            get { return "Example Vendor Inc"; }
        }

        public DateTime Date
        {
            get { return new DateTime(2007, 2, 2); }
        }

        public int DeviceID
        {
            get { return Program.deviceID; }
        }

        public string Section
        {
            get { return "Chipmunk Plugins"; }
        }

        public IPluginHost PluginHost
        {
            get
            {
                return pluginHost;
            }
            set
            {
                // The host must be assigned before anything else runs: the subscription below,
                // SendEvent and the log methods all dereference it, and assigning null throws at
                // once on the next line.
                pluginHost = value;
                // Ties the Lua setup in OnScriptingEngineReset to every later reset of the
                // scripting engine; the first setup happens in LoadSettings.
                pluginHost.ScriptingHost.ScriptingEngineReset += new EventHandler(OnScriptingEngineReset);
            }
        }

        public bool UsesCommandDialog
        {
            get { return false; }
        }

        public LearnDialog UsesLearnDialog
        {
            get { return LearnDialog.MiniDialog; }
        }

        public bool UsesSettingsDialog
        {
            get { return false; }
        }

        public Version Version
        {
            get { return new Version(1, 1, 0, 0); }
        }
         public IPayload LaunchCommandDialog(IPayload payload)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public IPayload LaunchLearnDialog(IPayload payload)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Transmit(IPayload payload)
        {
        }
        public void LaunchSettingsDialog()
        {
        }

        public void LoadSettings(IProperties settings)
        {
            // Runs the same Lua setup the reset handler does, with a null sender and empty
            // arguments, so scripts can use the types before any reset; PluginHost must already be
            // set.
            OnScriptingEngineReset(null, EventArgs.Empty);
        }
        public void SaveSettings(IProperties settings)
        {
        }
		#endregion
		~Program()
		{
			// Do not re-create Dispose clean-up code here.
			// Calling Dispose(false) is optimal in terms of
			// readability and maintainability.
			CleanUp(false);
		}
		
		
		// CleanUp shared clean-up logic.
		private void CleanUp(bool disposing) 
		{

			// Be sure we have not already been disposed!
			if (!this.disposed) 
			{
			}
			this.disposed = true;          
		}
		
		#region Implementation of IDisposable

		// Dispose is not virtual, so no one can override how we
		// are going to clean up, and all clean-up code is 
		// centralized to one place in the CleanUp method.  
		public void Dispose() 
		{
			// Call off the CleanUp code...
			CleanUp(true);                              

			// Take this object off of the finalization queue
			// to prevent finalization code from executing a
			// second time.
			GC.SuppressFinalize(this);
		}

		#endregion
        private static void OnReceiveMessage(string message)
        {
            LogEntry entry = new LogEntry();
            entry.Caption = Program.name;
            entry.Description = message;
            entry.LogEntryTime = DateTime.Now;
            entry.LogEntryType = LogEntryType.Warning;
            entry.PluginID = Program.deviceID;
            entry.PluginName = Program.name;
            pluginHost.AddLogEntry(entry);
        }

        private void OnScriptingEngineReset(object sender, EventArgs e)
        {
            // The assembly must be loaded before import_type can find its types. Backslashes are
            // doubled because the path is spliced into a Lua string literal: C:\p\x.dll becomes
            // C:\\p\\x.dll in the script.
            pluginHost.ScriptingHost.DoString("luanet.load_assembly_from(\"" + PluginPath.Replace(@"\", @"\\") + "\")");
            // The or-guards keep existing Chipmunk and Chipmunk.Plugins tables and their contents,
            // while TCPClient is recreated empty on each run; this must come before the three
            // assignments below, which index into it.
            pluginHost.ScriptingHost.DoString("Chipmunk = Chipmunk or {}; Chipmunk.Plugins = Chipmunk.Plugins or {}; Chipmunk.Plugins.TCPClient = {}");
            pluginHost.ScriptingHost.DoString("Chipmunk.Plugins.TCPClient.Client=luanet.import_type(\"Chipmunk.Plugins.TCPClient.ChipmunkClient\")");
            pluginHost.ScriptingHost.DoString("Chipmunk.Plugins.TCPClient.Encoding=luanet.import_type(\"Chipmunk.Plugins.TCPClient.Encoding\")");
            pluginHost.ScriptingHost.DoString("Chipmunk.Plugins.TCPClient.Utility=luanet.import_type(\"Chipmunk.Plugins.TCPClient.Utility\")");
        }

        internal static string PluginPath
        {
            // CodeBase is a file URI, so LocalPath converts it to a plain filesystem path that
            // luanet can load.
            get { return new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath; }
        }

        internal static void WireUpEvents(ChipmunkClient client)
        {
            // Each call adds one more set of handlers, so wiring a client twice makes every event
            // reach the host twice.
            client.ClientConnect += new ChipmunkClientEventHandler(client_ClientConnect);
            client.ClientConnectFail += new ChipmunkClientEventHandler(client_ClientConnectFail);
            client.ClientDisconnect += new ChipmunkClientEventHandler(client_ClientDisconnect);
            client.ClientDisconnectFail += new ChipmunkClientEventHandler(client_ClientDisconnectFail);
            client.ClientReceive += new ChipmunkClientReceiveHandler(client_ClientReceive);
        }
        internal static void UnwireEvents(ChipmunkClient client)
        {
            // Removal works with new delegate instances because delegates to the same static
            // method compare equal; each call removes one earlier subscription per event.
            client.ClientConnect -= new ChipmunkClientEventHandler(client_ClientConnect);
            client.ClientConnectFail -= new ChipmunkClientEventHandler(client_ClientConnectFail);
            client.ClientDisconnect -= new ChipmunkClientEventHandler(client_ClientDisconnect);
            client.ClientDisconnectFail -= new ChipmunkClientEventHandler(client_ClientDisconnectFail);
            client.ClientReceive -= new ChipmunkClientReceiveHandler(client_ClientReceive);
        }

        private static void client_ClientReceive(object sender, ChipmunkClientReceiveArgs args)
        {
            // Events from a sender that is not a ChipmunkClient are dropped, as are those from
            // clients whose RaiseOnTCPClientReceive is false.
            ChipmunkClient client = sender as ChipmunkClient;
            if (client != null)
            {
                if (client.RaiseOnTCPClientReceive)
                {
                    IPayload payload = new Payload(Program.deviceID, "OnTCPClientReceive");
                    // Setup Variables
                    payload.Variables.Add(new Variable("IP", args.IPAddress));
                    // Host is optional in the payload: it is added only when a host name was set,
                    // so consumers must not assume it exists.
                    if (args.HostName != string.Empty)
                    {
                        payload.Variables.Add(new Variable("Host", args.HostName));
                    }
                    payload.Variables.Add(new Variable("Port", args.Port.ToString()));
                    // Encoding is sent as the enum member name, for example "UTF8". Data is the
                    // decoded text or, for Binary, the hex string built by
                    // ChipmunkClientReceiveArgs.Data.
                    payload.Variables.Add(new Variable("Encoding", args.Encoding.ToString()));
                    payload.Variables.Add(new Variable("Data", args.Data));
                    // Send the event..
                    SendEvent(payload);
                }
            }
        }

        private static void client_ClientDisconnectFail(object sender, ChipmunkClientEventArgs args)
        {
            // The fail events differ from connect and disconnect only by the extra Message
            // variable, which carries the Message from the event arguments.
            IPayload payload = new Payload(Program.deviceID, "OnTCPClientDisconnectFail");
            // Setup Variables
            payload.Variables.Add(new Variable("IP", args.IPAddress));
            if (args.HostName != string.Empty)
            {
                payload.Variables.Add(new Variable("Host", args.HostName));
            }
            payload.Variables.Add(new Variable("Port", args.Port.ToString()));
            payload.Variables.Add(new Variable("Message", args.Message));
            // Send the event..
            SendEvent(payload);
        }

        private static void client_ClientDisconnect(object sender, ChipmunkClientEventArgs args)
        {
            IPayload payload = new Payload(Program.deviceID, "OnTCPClientDisconnect");
            // Setup Variables
            payload.Variables.Add(new Variable("IP", args.IPAddress));
            if (args.HostName != string.Empty)
            {
                payload.Variables.Add(new Variable("Host", args.HostName));
            }
            payload.Variables.Add(new Variable("Port", args.Port.ToString()));
            // Send the event..
            SendEvent(payload);
        }

        private static void client_ClientConnectFail(object sender, ChipmunkClientEventArgs args)
        {
            IPayload payload = new Payload(Program.deviceID, "OnTCPClientConnectFail");
            // Setup Variables
            payload.Variables.Add(new Variable("IP", args.IPAddress));
            if (args.HostName != string.Empty)
            {
                payload.Variables.Add(new Variable("Host", args.HostName));
            }
            payload.Variables.Add(new Variable("Port", args.Port.ToString()));
            payload.Variables.Add(new Variable("Message", args.Message));
            // Send the event..
            SendEvent(payload);
        }

        private static void client_ClientConnect(object sender, ChipmunkClientEventArgs args)
        {
            IPayload payload = new Payload(Program.deviceID, "OnTCPClientConnect");
            // Setup Variables
            payload.Variables.Add(new Variable("IP",args.IPAddress));
            if (args.HostName != string.Empty)
            {
                payload.Variables.Add(new Variable("Host", args.HostName));
            }
            payload.Variables.Add(new Variable("Port",args.Port.ToString()));
            // Send the event..
            SendEvent(payload);
        }
        
        private static void SendEvent(IPayload payload)
        {
            // Static handlers have no instance, so the stored program instance is passed as the
            // sender; it is null until a Program is constructed.
            pluginHost.SendEvent(program, payload);
        }

        internal static void SendLogEntry(Exception ex)
        {
            LogEntry entry = new LogEntry();
            entry.Caption = "Event Handler Error";
            // ex.ToString() gives the type, message and stack trace, logged as a Warning under a
            // fixed caption rather than the plugin name.
            entry.Description = ex.ToString();
            entry.LogEntryTime = DateTime.Now;
            entry.LogEntryType = LogEntryType.Warning;
            entry.PluginID = Program.deviceID;
            entry.PluginName = Program.name;
            pluginHost.AddLogEntry(entry);
        }
    }
}

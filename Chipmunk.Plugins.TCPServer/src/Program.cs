/*
 * Connects the TCP event server to the plugin host. It creates one shared TCPListener, forwards
 * the listener's payloads to the host as events and its messages to the host log as errors, and
 * tracks Running from the Started and Stopped events. LoadSettings reads the address, port and
 * running flag, then calls Initialize, which registers SendToClient and SendToAllClients with the
 * scripting host and starts the server when the flag is set. Those two methods send a payload as
 * XML followed by byte 4. Settings and the server live in static fields, so every instance shares
 * them.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Chipmunk.Common;
using Chipmunk.Plugins;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins.TCPServer
{
    public class Program : IChipmunkPlugin, IDisposable
    {
		#region Fields

		private bool disposed;
        /// <summary>
        /// Used for the start and stop payloads and for log entries; Client and TCPListener write
        /// the same value 17 as a literal.
        /// </summary>
        private static int deviceID = 17;
        private static string name = "TCP Event Server";
        private static IPluginHost pluginHost = null;
        private static string ipAddress = "0.0.0.0";
        private static int port = 8002;
        private static bool running = false;
        private static TCPListener server;

        #endregion

        #region Constructors

        public Program ()
		{	
			// Each new Program replaces the static server and subscribes to the new one. These
			// handlers use pluginHost, so PluginHost must be set before the server raises
			// anything.
			server = new TCPListener();
			server.ReceiveMessage += new MessageHandler(OnReceiveMessage);
			server.ReceivePayload += new PayloadHandler(OnReceivePayload);
			server.Started += new EventHandler(this.OnServerStarted);
			server.Stopped += new EventHandler(this.OnServerStopped);
		}

		#endregion

		#region IPlugin Members

        public string Name
        {
            get 
            { 
                return name;
            }
        }

        public string Description
        {
            get 
            {
                return "Enables events to be sent to Chipmunk over a TCP network. Supports multiple clients. Commands can also be sent to individual/all clients via Lua."; 
            }
        }

        public string Author
        {
            get 
            {
                return "Example Media Systems";
            }
        }

        public DateTime Date
        {
            get 
            {
                return new DateTime(2007, 1, 14);
            }
        }

        public int DeviceID
        {
            get
            {
                return Program.deviceID;
            }
        }

        public string Section
        {
            get
            {
                return "Chipmunk Plugins";
            }
        }

        public IPluginHost PluginHost
        {
            get 
            {
                return pluginHost;
            }
            set 
            {
                Program.pluginHost = value;
                // Re-registering after each scripting engine reset keeps the script functions
                // available; setting the property twice subscribes twice.
                pluginHost.ScriptingHost.ScriptingEngineReset += new EventHandler(OnScriptingEngineReset);
            }
        }

        public bool UsesCommandDialog
        {
            get
            {
                return false;
            }
        }

        public LearnDialog UsesLearnDialog
        {
            get
            {
                return LearnDialog.NoGui;
            }
        }

        public bool UsesSettingsDialog
        {
            get
            {
                return true;
            }
        }

        public Version Version
        {
            get 
            {
                return new Version(1, 2, 0, 0);
            }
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
            // Create the dialog
            using (SettingsDialog dialog = new SettingsDialog ()) {
            	// Run the dialog
            	dialog.ShowDialog();
            } // Using
        }

        public void LoadSettings(IProperties settings)
        {
            try
            {
                Program.ipAddress = settings.GetProperty("IPAddress", ipAddress);
                Program.port = settings.GetProperty("Port", port);
                Program.running = settings.GetProperty("Running", running);

                // Errors from reading settings or from script registration go to the host log
                // instead of propagating; a failed server start is reported by Start itself.
                Initialize();
            }
            catch (Exception exception)
            {
                OnReceiveMessage(exception.ToString());
            }
        }

        public void SaveSettings(IProperties settings)
        {
            settings.SetProperty("IPAddress", IPAddress);
            settings.SetProperty("Port", Port);
            // Running reflects the last Started or Stopped event, so the next LoadSettings
            // restores the server's state.
            settings.SetProperty("Running", Running);
        }

		public void Transmit(IPayload payload)
		{
			throw new Exception("The method or operation is not implemented.");
		}

        #endregion

        #region IDisposable Members

        //Destructors
        ~Program()
        {
            CleanUp(false);
        }

        private void CleanUp(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Release unmanaged Resources 
                    if (Server != null) { Server.Dispose(); }
                }
            }
            disposed = true;
        }

        public void Dispose()
        {
            CleanUp(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        internal static string IPAddress
		{
			get
			{
				return ipAddress;
			}
			set
			{
                ipAddress = value;
			}
		}

		internal static int Port
		{
			get
			{
				return port;
			}
			set
			{
                port = value;
			}
		}

        internal static bool Running
        {
            get
            {
                return running;
            }
            set
            {
                running = value;
            }
        }

		internal static TCPListener Server
		{
			get
			{
				return server;
			}
		}

        private void OnServerStopped(object sender, EventArgs e)
		{
            // These handlers run on thread-pool threads, because Listener raises its events with
            // BeginInvoke.
            Running = false;

            pluginHost.SendEvent(this, new Payload(Program.deviceID, "OnTCPServerStopped"));
		}

        private void OnServerStarted(object sender, EventArgs e)
        {
            Running = true;

            pluginHost.SendEvent(this, new Payload(Program.deviceID, "OnTCPServerStarted"));
        }

        private void OnReceivePayload(IPayload payload)
        {
            pluginHost.SendEvent(this, payload);
        }

        /// <summary>
        /// Static so it can run without an instance; every message is logged as an Error entry with
        /// the plugin's name and device ID.
        /// </summary>
        private static void OnReceiveMessage(string message)
        {
            LogEntry logEntry = new LogEntry();
            logEntry.Caption = name;
            logEntry.Description = message;
            logEntry.LogEntryTime = DateTime.Now;
            logEntry.LogEntryType = LogEntryType.Error;
            logEntry.PluginID = deviceID;
            logEntry.PluginName = name;
            pluginHost.AddLogEntry(logEntry);
        }

        private void Initialize()
        {
            // Registers the script functions directly, so they exist without waiting for a reset
            // event.
            OnScriptingEngineReset(null, EventArgs.Empty);

            if (Running)
            {
                Server.Start();
            }
        }

        private void OnScriptingEngineReset(object sender, EventArgs e)
        {
            // Keeps any existing Chipmunk and Chipmunk.Plugins tables but replaces the plugin's
            // own table before the functions are added to it.
            this.PluginHost.ScriptingHost.DoString("Chipmunk = Chipmunk or {}; Chipmunk.Plugins = Chipmunk.Plugins or {}; Chipmunk.Plugins.TCPEventServer = {}");
            // The methods are looked up by name through reflection, so renaming SendToClient or
            // SendToAllClients breaks these registrations.
            this.PluginHost.ScriptingHost.RegisterFunction("Chipmunk.Plugins.TCPEventServer.SendToClient", this, this.GetType().GetMethod("SendToClient"));
            this.PluginHost.ScriptingHost.RegisterFunction("Chipmunk.Plugins.TCPEventServer.SendToAllClients", this, this.GetType().GetMethod("SendToAllClients"));
        }

        public void SendToAllClients(IPayload payload)
        {
            // With no clients, the payload is not serialized at all.
            if (Server.Clients.Count > 0)
            {
                // Create the xml string and append eot
                String xmlString = payload.ToXml() + (char) 4;

                // Create the byte array from xml string
                Byte[] buffer = Encoding.ASCII.GetBytes(xmlString);

                // A copy is iterated because a failed send disposes the client, which removes it
                // from Server.Clients. Each entry is cast to TCPClient, and Encoding.ASCII has
                // turned any non-ASCII character in the XML into '?'.
                foreach (TCPClient client in new List<Client>(Server.Clients))
                {
                    client.SendBytes(buffer);
                }
            }
        }

        public void SendToClient(string ipEndPoint, IPayload payload)
        {
            foreach (TCPClient client in new List<Client>(Server.Clients))
            {
                // ipEndPoint must equal RemoteEndPoint's text form, address and port, the same
                // text the IPAddress variable carries in received payloads; every matching client
                // gets the payload.
                if (client.ClientSocket.RemoteEndPoint.ToString() == ipEndPoint)
                {
                    // Create the xml string and append eot
                    String xmlString = payload.ToXml() + (char)4;

                    // Create the byte array from xml string
                    Byte[] buffer = Encoding.ASCII.GetBytes(xmlString);

                    client.SendBytes(buffer);
                }
            }
        }
    }
}

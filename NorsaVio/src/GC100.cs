using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.ComponentModel;
using System.Security.Permissions;
using System.Xml;
using System.Xml.Serialization;


namespace NorsaVio
{
	/* Represents the class that communicates with a GC-100 device.
	 */
	[Serializable()]
	public class GC100 : IDisposable
	{
		#region Public Events
        /// <summary>
        /// Subscribe to this event to receive notification when the object has finished loading the unit
        /// </summary>
		public event GC100Handler Loaded
		{
			add { lock(this) { loaded += value; } }
			remove { lock(this) { loaded -= value; } }
		}
        /// <summary>
        /// Subscribe to this event to receive notification when the connection is closed
        /// </summary>
		public event GC100Handler Disconnected
		{
			add { lock(this) { disconnected += value; } }
			remove { lock(this) { disconnected -= value; } }
		}
        /// <summary>
        /// Subscribe to this event to receive unit change notifications
        /// </summary>
		public event GC100Handler DeviceChange
		{
			add { lock(this) { deviceChange += value; } }
			remove { lock(this) { deviceChange -= value; } }
		}
        /// <summary>
        /// Subscribe to this event to receive notification of serial overflow each time a serial data buffer overflow occurs
        /// </summary>
		public event SerialOverflowHandler SerialOverflow
		{
			add { lock(this) { serialOverflow += value; } }
			remove { lock(this) { serialOverflow -= value; } }
		}
        /// <summary>
        /// Subscribe to this event in order to receive notification when serial data is received from the unit
        /// </summary>
		public event SerialHandler SerialReceive
		{
			add { lock(this) { serialReceive += value; } }
			remove { lock(this) { serialReceive -= value; } }
		}
        /// <summary>
        /// Subscribe to this event in order to receive notification when unknown communication occurs.
        /// </summary>
		public event UnknownCommandHandler UnknownCommand
		{
			add { lock(this) { unknownCommand += value; } }
			remove { lock(this) { unknownCommand -= value; } }
		}
        /// <summary>
        /// Subscribe to this event to receive input state change notifications
        /// </summary>
		public event StateChangeHandler InputChange
		{
			add { lock(this) { inputChange += value; } }
			remove { lock(this) { inputChange -= value; } }
		}
        /// <summary>
        /// Subscribe to this event to receive relay change state notifications
        /// </summary>
		public event StateChangeHandler RelayChange
		{
			add { lock(this) { relayChange += value; } }
			remove { lock(this) { relayChange -= value; } }
		}
        /// <summary>
        /// Subscribe to this event in order to recieve notification of a command timeout.
        /// </summary>
		public event CommandTimeoutHandler CommandTimeout
		{
			add { lock(this) { commandTimeout += value; } }
			remove { lock(this) { commandTimeout -= value; } }
		}
        /// <summary>
        /// Subscribe to this event to receive notification of raw data received by the object.
        /// </summary>
		public event RawHandler RawReceive
		{
			add { lock(this) { rawReceive += value; } }
			remove { lock(this) { rawReceive -= value; } }
		}
        /// <summary>
        /// Subscribe to this event to receive notification of raw data sent by the object.
        /// </summary>
		public event RawHandler RawSend
		{
			add { lock(this) { rawSend += value; } }
			remove { lock(this) { rawSend -= value; } }
		}
        /// <summary>
        /// Subscribe to this event to receive notification when the object completes connecting to a unit
        /// </summary>
		public event AsyncCompletedEventHandler ConnectCompleted
		{
			add { lock(this) { connectCompleted += value; } }
			remove { lock(this) { connectCompleted -= value; } }
		}
        /// <summary>
        /// Subscribe to this event to receive notification when the object completes sending raw data
        /// </summary>
        public event SendCompletedEventHandler SendCompleted
		{
			add { lock(this) { sendCompleted += value; } }
			remove { lock(this) { sendCompleted -= value; } }
		}
		/// <summary>
		/// Subscribe to this event to receive IR send completed notifications
		/// </summary>
		public event AsyncCompletedEventHandler SendIRCompleted
		{
			add { lock(this) { sendIRCompleted += value; } }
			remove { lock(this) { sendIRCompleted -= value; } }
		}
        /// <summary>
        /// Subscribe to this event to receive notification when information is reported about the progress 
        /// of operations being completed by the object.
        /// </summary>
        public event System.ComponentModel.ProgressChangedEventHandler ProgressChanged
		{
			add { lock(this) { progressChanged += value; } }
			remove { lock(this) { progressChanged -= value; } }
		}
        /// <summary>
        /// Subscribe to this event to receive notification when IR data is received from the unit
        /// </summary>
		public event GCIRLHandler GCIRLReceive
		{
			add { lock(this) { gcirlReceive += value; } }
			remove { lock(this) { gcirlReceive -= value; } }
		}
		#endregion

		#region Private Delegate Fields
        /// <summary>
        /// Maintains a collection of event listeners subscribed to the Loaded event
        /// </summary>
		private GC100Handler loaded = null;
        /// <summary>
        /// Maintains a collection of event listeners subscribed to the Disconnected event
        /// </summary>
		private GC100Handler disconnected = null;
        /// <summary>
        /// Maintains a collection of event listeners subscribed to the DeviceChange event
        /// </summary>
		private GC100Handler deviceChange = null;
        /// <summary>
        /// Maintains a collection of event listeners subscribed to the SerialOverflow event
        /// </summary>
		private SerialOverflowHandler serialOverflow = null;
        /// <summary>
        ///  Maintains a collection of event listeners subscribed to the SerialReceive event
        /// </summary>
		private SerialHandler serialReceive = null;
        /// <summary>
        /// Maintains a collection of event listeners subscribed to the UnknownCommand event
        /// </summary>
		private UnknownCommandHandler unknownCommand = null;
        /// <summary>
        /// Maintains a collection of event listeners subscribed to the InputChange event
        /// </summary>
		private StateChangeHandler inputChange = null;
        /// <summary>
        /// Maintains a collection of event listeners subscribed to the RelayChange event
        /// </summary>
		private StateChangeHandler relayChange = null; 
        /// <summary>
        /// Maintains a collection of event listeners subscribed to the CommandTimeout event
        /// </summary>
		private CommandTimeoutHandler commandTimeout = null;
        /// <summary>
        /// Maintains a collection of event listeners subscribed to the RawReceive event
        /// </summary>
		private RawHandler rawReceive = null;
        /// <summary>
        /// Maintains a collection of event listeners subscribed to the RawSend event
        /// </summary>
		private RawHandler rawSend = null;
        /// <summary>
        /// Maintains a collection of event listeners for the ConnectComplete event
        /// </summary>
		private AsyncCompletedEventHandler connectCompleted = null;
        /// <summary>
        /// Maintains a collection of event listeners subscribed to the SendCompleted event
        /// </summary>
        private SendCompletedEventHandler sendCompleted = null;
		/// <summary>
		/// Maintains a collection of event listeners subscribed to the SendIR Complete event
		/// </summary>
		private AsyncCompletedEventHandler sendIRCompleted = null;
        /// <summary>
        /// Maintains a collection of event listeners subscribed to the ProgressChanged event
        /// </summary>
        private System.ComponentModel.ProgressChangedEventHandler progressChanged = null;
        /// <summary>
        /// Maintains a collection of event listeners subscribed to the GCIRLReceive event
        /// </summary>
		private GCIRLHandler gcirlReceive = null;
		#endregion

		#region Private Fields
		/// <summary>
		/// IP address of the unit
		/// </summary>
		private IPAddress ipAddress = System.Net.IPAddress.Parse("192.168.1.70");
		/// <summary>
		/// Port number of the unit
		/// </summary>
		private int port = 4998;
		/// <summary>
		/// Optional tag object the user may associate with the unit
		/// </summary>
		private object tag = null;
		/// <summary>
		/// Product name
		/// </summary>
		private string productName = String.Empty;
		/// <summary>
		/// Assigned freindly name
		/// </summary>
		private string friendlyName = String.Empty;
		/// <summary>
		/// Assigned location
		/// </summary>
		private string location = String.Empty;
		/// <summary>
		/// Assigned description
		/// </summary>
		private string description = String.Empty;
		/// <summary>
		/// Communication client
		/// </summary>
		private GC100Client client = null;
		/// <summary>
		/// Collection of internal modules detected in the unit 
		/// </summary>
		private ModuleCollection modules = null;
		/// <summary>
		/// Collection of serial connectors found in the unit
		/// </summary>
		private ConnectorCollection<SerialConnector> serialConnectors = null;
		/// <summary>
		/// Collection of IR connectors found in the unit
		/// </summary>
		private ConnectorCollection<IRConnector> irConnectors = null;
		/// <summary>
		/// Collection of relay connectors found in the unit
		/// </summary>
		private ConnectorCollection<RelayConnector> relayConnectors = null;
		/// <summary>
		/// Value indicating if the client is connected to the unit
		/// </summary>
		private bool connected = false;
		/// <summary>
		/// When the unit was turned on as detrmined by the unit
		/// </summary>
		private DateTime started = DateTime.MinValue;
		/// <summary>
		/// Timeout in milliseconds to wait for a connection to be made
		/// </summary>
		private static int timeout = 10000;  //10 seconds
		/// <summary>
		/// Value indicating whether the object has been disposed.
		/// </summary>
		private bool disposed = false;
		/// <summary>
		/// Value indicating whether a cancellation operation is pending.
		/// </summary>
		private bool cancellationPending = false;
		/// <summary>
		/// Value indicating whether the object is busy connecting to or disconnecting from the unit.
		/// </summary>
		private bool isBusy = false;
		/// <summary>
		/// Value indicating whether the worker supports cancellation
		/// </summary>
		private bool workerSupportsCancellation = true;
		/// <summary>
		/// Value indicating whether the worker reports progress updates
		/// </summary>
		private bool workerReportsProgress = false;
		#endregion

		#region Constructors
		public GC100()
		{
		}

		/// <summary>
		/// Create a new GC100 object for the specified IP address.
		/// </summary>
		/// <param name="ipAddress">IP Address of the GC100</param>
        public GC100(IPAddress ipAddress) : this()
		{
			this.ipAddress = ipAddress;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets or sets an optional user supplied tag associated with the object
		/// </summary>
		public object Tag
		{
			get{ return this.tag; }
			set{ this.tag = value; }
		}

        /// <summary>
        /// Gets or sets the product name as reported by the unit.
        /// </summary>
		public string ProductName
		{
			get	{ return productName; }
			set { productName = value; }
		}

        /// <summary>
        /// Gets or sets the friendly name as reported by the unit
        /// </summary>
		public string FriendlyName
		{
			get {return friendlyName; }
			set { friendlyName = value; }
		}

        /// <summary>
        /// Gets or sets the location description as reported by the unit.
        /// </summary>
		public string Location
		{
			get { return location; }
			set { location = value; }
		}
		
        /// <summary>
        /// Gets or sets the description as reported by the unit.
        /// </summary>
		public string Description
		{
			get { return description; }
			set { description = value; }
		}

        /// <summary>
        /// Gets a value indicating whether the client is connected to the unit.
        /// </summary>
		[XmlIgnoreAttribute()]
		public bool Connected
		{
			get { return this.connected; }
			internal set { connected = value; }
		}

		/// <summary>
		/// Gets the connection to the object
		/// </summary>
		internal NorsaVio.GC100Client GC100Client
		{
			get { return this.client; }
		}
		#endregion
		#region Public caching properties; used to serialize and deserialize
		/// <summary>
		/// Gets or sets the IP address of the unit.
		/// </summary>
		public string IPAddress 
		{
			get	{ return ipAddress.ToString(); }
			// Throws FormatException for an invalid address string, including during XML
			// deserialization.
			set	{ ipAddress = System.Net.IPAddress.Parse(value); }
		}

        /// <summary>
        /// Gets the port number used to communicate with the unit.
        /// </summary>
		[XmlIgnoreAttribute()]
		public int Port
		{
			get	{ return port; }
		}

        /// <summary>
        /// Gets or sets the timeout value in milliseconds used to wait 
        /// for a connection to be established or to wait for a 
        /// query command to complete
        /// </summary>
		[XmlIgnoreAttribute()]
		public static int Timeout
		{
			// This is static, so changing it affects the default timeout of every GC100 instance.
			get {return timeout;}
			set {timeout = value;}
		}

        /// <summary>
        /// Gets a string representation of the last time the unit was reported as being started.
        /// </summary>
		[XmlIgnoreAttribute()]
		public string LastStarted
		{
			get
			{
				// MinValue means never started or disconnected; in that case this returns an empty
				// string rather than a date.
				if (this.started != DateTime.MinValue)
				{
					return started.ToString();
				}
				return String.Empty;
			}
		}

		/// <summary>
		/// Get a collection of the modules detected in the unit
		/// </summary>
		[XmlIgnoreAttribute()]
		public ModuleCollection Modules
		{
			get
			{
				if (modules == null)
				{
					modules = new ModuleCollection();	
				}
				return modules;
			}
			internal set
			{
				modules = value;	
			}
		}
		#endregion
		#region Public Asynchronous Properties and Fields
		/// <summary>
		/// Gets a value indicating whether the application has asked the object to abort the current operation
		/// </summary>
		[XmlIgnoreAttribute()]
		public bool CancellationPending
		{
			get
			{
				lock(this)
				{
					return this.cancellationPending;
				}
			}
			internal set
			{
				lock(this)
				{
					this.cancellationPending = value;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the object supports cancellation in an asynchronous connect operation.
		/// </summary>
		[XmlIgnoreAttribute()]
		public bool SupportsCancellation
		{
			get
			{
				lock(this)
				{
					return this.workerSupportsCancellation;
				}
			}
			set
			{
				lock(this)
				{
					this.workerSupportsCancellation = value;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the object reports progress updates during an asynchronous connect operation.
		/// </summary>
		[XmlIgnoreAttribute()]
		public bool ReportsProgress
		{
			get
			{
				lock(this)
				{
					return this.workerReportsProgress;
				}
			}
			set
			{
				lock(this)
				{
					this.workerReportsProgress = value;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the object is running an asynchronous connect operation
		/// </summary>
		[XmlIgnoreAttribute()]
		public bool IsBusy
		{
			get
			{
				lock(this)
				{
					return this.isBusy;
				}
			}
			internal set
			{
				lock(this)
				{
					this.isBusy = value;
				}
			}
		}
		#endregion

		#region Connector Properties
		/// <summary>
		/// Gets the collection of serial connectors (ports) detected in the unit
		/// </summary>
		public ConnectorCollection<SerialConnector> SerialConnectors
		{
			get
			{
				// This is built lazily from Modules on first access. Connectors are numbered from
				// 1 across all serial modules, for example two modules of two ports each give
				// names 1 through 4. Any names set earlier by the caller are overwritten.
				if (serialConnectors == null)
				{
					int seed = 1;
					serialConnectors = new ConnectorCollection<SerialConnector>();

					foreach (Module module in this.Modules)
					{
						if (module.ModuleType == ModuleType.Serial)
						{
							foreach (SerialConnector connector in module.Connectors)
							{
								connector.FriendlyName = "Serial Connector " + seed;    //default
								serialConnectors.Add(connector);
								seed++;
							}
						}
					}
				}
				return serialConnectors;
			}
			set { serialConnectors = value; }
		}

		/// <summary>
		/// Gets the collection of relay connectors (ports) detected in the unit
		/// </summary>
		public ConnectorCollection<RelayConnector> RelayConnectors
		{
			get 
			{
				if (relayConnectors == null)
				{
					int seed = 1;
					relayConnectors = new ConnectorCollection<RelayConnector>();
					
					foreach (Module module in this.Modules)
					{
						if (module.ModuleType == ModuleType.Relay)
						{
							foreach (RelayConnector connector in module.Connectors)
							{
								connector.FriendlyName = "Relay Connector " + seed;    //default
								relayConnectors.Add(connector);
								seed++;
							}
						}
					}
				}
				return relayConnectors; 
			}
			set { relayConnectors = value; }
		}

		/// <summary>
		/// Gets the collection of IR connectors (ports) detected in the unit
		/// </summary>
		public ConnectorCollection<IRConnector> IRConnectors
		{
			get 
			{
				if (irConnectors == null)
				{
					int seed = 1;
					irConnectors = new ConnectorCollection<IRConnector>();
					
					foreach (Module module in this.Modules)
					{
						if (module.ModuleType == ModuleType.IR)
						{
							foreach (IRConnector connector in module.Connectors)
							{
								// DigitalIn and IR outputs share one counter, for example IR 1,
								// Digital Input 2, IR 3.
								if (connector.ConnectorType == ConnectorType.DigitalIn)
								{
									connector.FriendlyName = "Digital Input " + seed;    //default
								}
								else
								{
									connector.FriendlyName = "IR Connector " + seed;    //default
								}
								irConnectors.Add(connector);
								seed++;
							}
						}
					}
				}
				return irConnectors; 
			}
			set { irConnectors = value; }
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Cancels a currently running connect attempt.
		/// </summary>
		public void CancelAsync()
		{
			// A second cancel request is ignored while one is pending. When SupportsCancellation
			// is false or no asynchronous connect is running, the request is dropped silently.
			if (!this.CancellationPending)
			{
				if (this.SupportsCancellation && this.IsBusy)
				{
					this.CancellationPending = true;
					if (client != null)
					{
						// Aborts a socket connect still in progress. Later stages see
						// CancellationPending instead.
						client.CancelConnect();
					}
				}
			}
		}

		/// <summary>
		/// Connect to the specified unit.
		/// </summary>
		/// <param name="millisecondsTimeout">The connection timeout in milliseconds.</param>
		public void Connect(int millisecondsTimeout)
		{
			if (this.Connected)
			{
				return;
			}

			client = new GC100Client(new IPEndPoint(this.ipAddress, this.port));
			client.DeviceChange += new GC100Handler(OnDeviceChange);
			client.SerialOverflow += new SerialOverflowHandler(OnSerialOverflow); 
			// Handlers for device change and serial overflow are attached before the connection
			// opens, so notices sent while connecting are not lost. The remaining handlers are
			// attached only after the connection succeeds, so a failed connect leaves nothing
			// wired to them.
			client.Connect(millisecondsTimeout);	//throws an exception if unable to connect
			client.RawReceive += new RawHandler(OnRawReceive);
			client.RawSend +=	new RawHandler(OnRawSend);
			client.Disconnected += new GC100Handler(OnDisconnected);
			client.RelayChange += new StateChangeHandler(OnRelayChange);
			client.InputChange += new StateChangeHandler(OnInputChange);

			//Get a list of internal devices from the unit.
			GetDevicesCommand command = new GetDevicesCommand(client);
			this.modules = command.GetDevices();

			// Cancellation is checked between each stage; an early return after Disconnect leaves
			// connected false and clears all collections.
			if(CancellationPending)
			{
				Disconnect();
				return;
			}

			//Report on how many devices we have to query
			decimal progress = 0;
			// Integer division happens before the decimal conversion, so each step is truncated:
			// with 3 modules each is 16, not 16.67, and the two loops reach 96 rather than 100
			// before the final report. With more than 50 modules each becomes 0 and no
			// intermediate progress is shown.
			decimal each = modules.Count > 0 ? 50/modules.Count : 0;  //report 50% complete after all modules are queried

			//Get status for serial, IR connectors (but not the digital inputs)
			foreach (Module module in Modules)
			{
				if (CancellationPending)
				{
					break;
				}

				if (module.ModuleType == ModuleType.Serial)
				{
					foreach (SerialConnector connector in module.Connectors)
					{
						connector.SerialReceive += new SerialHandler(OnSerialReceive);
						connector.GCIRLReceive += new GCIRLHandler(OnGCIRLReceive);
					}
				}
				else if (module.ModuleType == ModuleType.IR)
				{
					foreach (IRConnector connector in module.Connectors)
					{
						if (CancellationPending)
						{
							break;
						}

						connector.SendIRCompleted += new AsyncCompletedEventHandler(OnSendIRCompleted);
						// The initial state read classifies the connector. An Unknown reply marks
						// it as an IR output and any other reply marks it as a digital input, and
						// the collection names in IRConnectors depend on this.
						connector.state = connector.GetIntitialState();
						if (connector.state == InputState.Unknown)
						{
							connector.connectorType = ConnectorType.IROut;
						}
						else
						{
							connector.connectorType = ConnectorType.DigitalIn;
						}
					}
				}

				progress += each;
				if (this.ReportsProgress)
				{
                    ProgressChangedEventArgs e = new ProgressChangedEventArgs((int)decimal.Round(progress, 0), null);
					ProcessDelegate(this.progressChanged, new object[] { this, e });
				}
			}

			if (CancellationPending)
			{
				Disconnect();
				return;
			}

			//Now get the module version
			foreach (Module module in modules)
			{
				if (CancellationPending)
				{
					break;
				}

				GetVersionCommand command2 = new GetVersionCommand(client);
				module.version = command2.GetVersion(module.ModuleAddress);
				progress += each;
				if (this.ReportsProgress)
				{
                    ProgressChangedEventArgs e = new ProgressChangedEventArgs((int)decimal.Round(progress, 0), null);
					ProcessDelegate(this.progressChanged, new object[] { this, e });
				}
			}

			if (CancellationPending)
			{
				Disconnect();
				return;
			}

			//hook up events now.
			client.CommandTimeout += new CommandTimeoutHandler(OnCommandTimeout);
			client.UnknownCommand += new UnknownCommandHandler(OnUnknownCommand);

			this.connected = true;

			if (this.ReportsProgress)
			{
				ProgressChangedEventArgs e = new ProgressChangedEventArgs(100, null);
				ProcessDelegate(this.progressChanged, new object[] { this, e });
			}

			started = DateTime.Now;
			// Loaded is raised directly, not through ProcessDelegate, so GUI targets are not
			// marshalled onto their own thread for this event.
			if (!CancellationPending && loaded != null)
			{
				loaded(this, new GC100EventArgs(ipAddress));
			}

			// A cancel that arrives while Loaded handlers are running still disconnects, even
			// though connected was already set to true.
			if (CancellationPending)
			{
				Disconnect();
			}
		}

		/// <summary>
		/// Connect to the specified unit.
		/// </summary>
		public void Connect()
		{
			this.Connect(GC100.Timeout);
		}

		/// <summary>
		/// Connect to the specified unit asynchrnously
		/// </summary>
		/// <param name="millisecondsTimeout">The connection timeout in milliseconds.</param>
		/// <param name="userState">Arbitrary user object provided during the asynchronous operation</param>
		public void ConnectAsync(int millisecondsTimeout, object userState)
		{
			// A call made while a connect is already running is ignored without raising any error
			// or event.
			if (!this.IsBusy)
			{
				this.IsBusy = true;

				ConnectInvoker caller = new ConnectInvoker(this.Connect);
				AsyncCallback callback = new AsyncCallback(this.ConnectedCallback);
				caller.BeginInvoke(millisecondsTimeout, callback, userState);
			}
		}
		
		/// <summary>
		/// Connect to the specified unit asynchrnously without a user state value
		/// </summary>
		/// <param name="millisecondsTimeout">The connection timeout in milliseconds.</param>
		public void ConnectAsync(int millisecondsTimeout)
		{
			ConnectAsync(millisecondsTimeout, null);
		}
		
		/// <summary>
		/// Connect to the specified unit; using the default timeout and user state values
		/// </summary>
		public void ConnectAsync()
		{
			ConnectAsync(GC100.Timeout, null);
		}

		/// <summary>
		/// Sends the specified raw text to the unit and returns a response
		/// </summary>
		/// <param name="rawText">Text to send to the unit.</param>
		/// <param name="millisecondsTimeout">The number of milliseconds to wait for a response.</param>
		/// <returns>String - the response from the unit</returns>
		public string Send(string rawText, int millisecondsTimeout)
		{
			SendRawCommand command = new SendRawCommand(client);
			// The command object is built even when client is null. It is used only if a
			// connection object exists, otherwise an empty string is returned.
			if (client != null)
			{
				return command.Send(rawText, millisecondsTimeout);
			}
			return String.Empty;
		}

		/// <summary>
		/// Send the specified raw text to the unit and discards any response.
		/// </summary>
		/// <param name="rawText">Text to send to the unit.</param>
		public void Send(string rawText)
		{
			SendRawCommand command = new SendRawCommand(client);
			if (client != null)
			{
				command.Send(rawText);
			}
		}

		/// <summary>
		/// Send text to the unit asynchrnously and waits for a response not exceeding the specified number of milliseconds.
		/// </summary>
		/// <param name="rawText">Text to send to the unit.</param>
		/// <param name="millisecondsTimeout">The number of milliseconds to wait for a response.</param>
		/// <param name="userState">Arbitrary user object provided during the asynchronous operation</param>
		public void SendAsync(string rawText, int millisecondsTimeout, object userState)
		{
			RawSendInvoker send = new RawSendInvoker(this.Send);
			AsyncCallback callback = new AsyncCallback(this.SentCallback);
			send.BeginInvoke(rawText, millisecondsTimeout, callback, userState);
		}

		/// <summary>
		/// Gets a formatted string summary of the unit status including connectors and their states
		/// </summary>
		/// <returns>String - a summary of the unit state</returns>
		public string GetStatusInfo()
		{
			StringBuilder info = new StringBuilder();
			// Empty fields print as "[Not Set]"; the XML form instead writes empty elements.
			info.AppendFormat("Product Name: {0}\r\n",  ProductName==String.Empty ? "[Not Set]" : ProductName);
			info.AppendFormat("IP Address: {0}\r\n", IPAddress);
			info.AppendFormat("Connection Status: {0}\r\n", Connected ? "Connected" : "Disconnected");
			info.AppendFormat("Running Since: {0}\r\n", LastStarted);
			info.AppendFormat("Friendly Name: {0}\r\n", FriendlyName==String.Empty ? "[Not Set]" : FriendlyName);	
			info.AppendFormat("Location: {0}\r\n", Location==String.Empty ? "[Not Set]" : Location);
			info.AppendFormat("Description: {0}\r\n\r\n", Description==String.Empty ? "[Not Set]" : Description);

			foreach (Module module in Modules)
			{
				info.AppendFormat("{0}\r\n", module);
				foreach (Connector connector in module.Connectors)
				{
					info.AppendFormat("\t{0}\r\n", connector.GetInfo());
				}
			}

			return info.ToString();
		}

		/// <summary>
		/// Gets a XML formatted string summary of the unit status including connectors and their states
		/// </summary>
		/// <returns>String - a summary of the unit state</returns>
		public string GetXMLStatusInfo()
		{
			StringWriter stringWriter = new StringWriter();  
			// Content is written to the in-memory writer with 4-space indentation. The outer GC100
			// element must be closed before ToString or the XML is incomplete.
			XmlTextWriter writer = new XmlTextWriter(stringWriter);
			writer.Formatting = Formatting.Indented;
			writer.Indentation = 4;

			writer.WriteStartElement("GC100");
			writer.WriteElementString("ProductName", ProductName);
			writer.WriteElementString("IPAddress", IPAddress);
			writer.WriteElementString("Connected", Connected.ToString());
			writer.WriteElementString("LastStarted", this.LastStarted);
			writer.WriteElementString("FriendlyName", FriendlyName);
			writer.WriteElementString("Location", Location);
			writer.WriteElementString("Description", Description);

			writer.WriteStartElement("Modules");
			foreach (Module module in this.Modules)
			{
				writer.WriteStartElement("Module");
				writer.WriteAttributeString("ModuleAddress", module.ModuleAddress.ToString());
				writer.WriteAttributeString("ModuleType", module.ModuleType.ToString());
				writer.WriteAttributeString("Version", module.Version);

				foreach (Connector connector in module.Connectors)
				{
					connector.GetXMLInfo(writer);
				}
	
				writer.WriteEndElement();
			}
			writer.WriteEndElement();

			writer.WriteEndElement();
			
			return stringWriter.ToString();
		}

		/// <summary>
		/// Recover serial, relay and IR connector friendly name and description settings from
		/// a previously serialized GC100 device.
		/// </summary>
		/// <param name="settings">A previously serialized GC100 object.</param>
		public void RestoreSettings(GC100 settings)
		{
			// Settings apply only while connected and when the saved IP matches. Otherwise the
			// call does nothing and gives no signal.
			if (this.connected && settings.IPAddress == this.IPAddress)
			{
				FriendlyName = settings.FriendlyName;
				ProductName = settings.ProductName;
				Location = settings.Location;
				Description = settings.Description;
                
				// Reading settings.SerialConnectors on a deserialized object with no modules
				// builds an empty collection, so only connectors that were actually serialized are
				// restored.
				foreach (SerialConnector connector in settings.SerialConnectors)
				{
                    // Matching is by connector address. Saved connectors that are not present on
                    // the live unit are skipped.
                    SerialConnector old = this.SerialConnectors[connector.Address];
                    if (old != null)
                    {
                        old.FriendlyName = connector.FriendlyName;
                        old.Binary = connector.Binary;
                        old.BinToHex = connector.BinToHex;
                        old.Description = connector.Description;
                        old.EnableIntraCommandDelay = connector.EnableIntraCommandDelay;
                        old.EnableReceive = connector.EnableReceive;
                        old.ReadBufferSize = connector.ReadBufferSize;
                        old.EnableScripting = connector.EnableScripting;
                        old.HexToBin = connector.HexToBin;
                        old.IntraCommandDelay = connector.IntraCommandDelay;
                        old.Script = connector.Script;
                        old.BreakLineOnChar = connector.BreakLineOnChar;
                        old.LineSize = connector.LineSize;
                        old.ReceiveTerminators = connector.ReceiveTerminators;
                        old.TransmitTerminators = connector.TransmitTerminators;
                        old.Encoding = connector.Encoding;
                    }
				}

				foreach (RelayConnector connector in settings.RelayConnectors)
				{
					RelayConnector old = RelayConnectors[connector.Address];
					if (old != null)
					{
						old.FriendlyName = connector.FriendlyName;
						old.Description = connector.Description;
						// Setting State on the live relay may send a command to the unit, unlike
						// the name and description fields.
						old.State = connector.State;
					}
				}

				foreach (IRConnector connector in settings.IRConnectors)
				{
					IRConnector old = IRConnectors[connector.Address];
					if (old != null)
					{
						old.FriendlyName = connector.FriendlyName;
						old.Description = connector.Description;              
					}
				}
			}

		}

		/// <summary>
		/// disconnect from the unit
		/// </summary>
		public void Disconnect()
		{
			// After disposal Disconnect does nothing, so Dispose followed by Disconnect cannot
			// dispose the client twice.
			if(disposed)
				return;
			started = DateTime.MinValue;
			if(client != null)
			{
				client.Dispose();
			}
			// Serial modules hold a client of their own, which is disposed separately from the
			// main client.
			foreach (Module module in Modules)
			{
				if (module.ModuleType == ModuleType.Serial)
				{
					module.GC100Client.Dispose();
				}
			}
			Connected = false;
			// Collections are cleared and then set to null, so the lazy getters rebuild them
			// from newly found modules after a reconnect.
			IRConnectors.Clear();
			RelayConnectors.Clear();
			SerialConnectors.Clear();
			irConnectors = null;
			relayConnectors = null;
			serialConnectors = null;
			// Modules is cleared last because the loop above and the connector getters enumerate
			// it.
			Modules.Clear();
		}
		#endregion

		#region Delegated Event Handlers
		/// <summary>
		/// Event that occurs when serial data is received from a GC100 serial port
		/// </summary>
		private void OnSerialReceive(object sender, SerialEventArgs e)
		{
			ProcessDelegate(this.serialReceive, new object[] {sender, e});
		}

		/// <summary>
		/// Event that occurs when an IR input change is detected
		/// </summary>
		private void OnInputChange(object sender, StateChangeEventArgs e)
		{
			try
			{
				IRConnector connector = this.IRConnectors[e.Address];
				// A true state maps to High and false to Low. Unknown is only ever set by the
				// initial read during Connect.
				connector.state = e.State ? InputState.High : InputState.Low;
				ProcessDelegate(this.inputChange, new object[] {connector, e});
			}
			catch(Exception ex)
			{
				Trace.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Event that occurs when the unit identifies an unknown command
		/// </summary>
		private void OnUnknownCommand(object sender, UnknownCommandEventArgs e)
		{
			ProcessDelegate(this.unknownCommand, new object[] {this, e});
		}

		/// <summary>
		/// Event that occurs when a unit level change is detected
		/// </summary>
		private void OnDeviceChange(object sender, GC100EventArgs e)
		{
			ProcessDelegate(this.deviceChange, new object[] {this, e});
		}

		/// <summary>
		/// Event that occurs when a GC100 serial port overflow is detected
		/// </summary>
		private void OnSerialOverflow(object sender, SerialOverflowEventArgs e)
		{
			try
			{
				// Overflow reports only a module address, so the event goes to that module's
				// connector 1. If no such connector exists, the resulting exception is written to
				// the trace.
				SerialConnector connector = this.SerialConnectors[new Address(e.ModuleAddress, 1)];
				ProcessDelegate(this.serialOverflow, new object[] {connector, new SerialOverflowEventArgs(e.ModuleAddress, this.ipAddress)});
			}
			catch(Exception ex)
			{
				Trace.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Event that occurs when a unit command timeout is detected
		/// </summary>
		private void OnCommandTimeout(object sender, CommandTimeoutEventArgs e)
		{
			ProcessDelegate(this.commandTimeout, new object[] {this, e});
		}

		/// <summary>
		/// Event that occurs when raw data is received from the unit
		/// </summary>
		private void OnRawReceive(object sender, RawEventArgs e)
		{
			ProcessDelegate(this.rawReceive, new object[] {this, e});
		}

		/// <summary>
		/// Event that occurs when raw data is sent to the unit
		/// </summary>
		private void OnRawSend(object sender, RawEventArgs e)
		{
			ProcessDelegate(this.rawSend, new object[] {this, e});
		}

		/// <summary>
		/// Event that occurs when the connection to the unit is lost
		/// </summary>
		private void OnDisconnected(object sender, GC100EventArgs e)
		{
			// The flags are reset before handlers run, so handlers see the object as disconnected.
			connected = false;
			started = DateTime.MinValue;
			ProcessDelegate(this.disconnected, new object[] {this, e});
		}

		/// <summary>
		/// Event that occurs when a unit relay state changes
		/// </summary>
		private void OnRelayChange(object sender, StateChangeEventArgs e)
		{
			try
			{
				RelayConnector connector = this.RelayConnectors[e.Address];

				// The internal state is updated without going through the State setter, so the
				// change reported by the unit is not sent back to it.
				if(connector.State != e.State)
				{
					connector.SetInternalState(e.State);
				}

				ProcessDelegate(this.relayChange, new object[] {connector, e});
			}
			catch(Exception ex)
			{
				Trace.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Event that triggers when the IR sent completed event is detected
		/// </summary>
		private void OnSendIRCompleted(object sender, AsyncCompletedEventArgs e)
		{
			ProcessDelegate(this.sendIRCompleted, new object[] {sender, e});
		}

		/// <summary>
		/// Event that triggers when GCIRL handelr is received from a serial connector
		/// </summary>
		private void OnGCIRLReceive(object sender, GCIRLEventArgs e)
		{
			ProcessDelegate(this.gcirlReceive, new object[] {sender, e});
		}
		#endregion

		/// <summary>
		/// Finalizer used with the dispose pattern to release resources held by the object
		/// </summary>
		~GC100()
		{
			CleanUp(false);
		}

		/// <summary>
		/// Method used with the dispose pattern to release resources held by the object
		/// </summary>
		private void CleanUp(bool disposing)
		{
			if(!this.disposed)
			{
				if(disposing)
				{
					Disconnect();
				}
			}
			// This is set even when called from the finalizer, so a later Dispose will not
			// disconnect.
			disposed = true;	//don't dispose of multiple times.
		}

		public void Dispose()
		{
			CleanUp(true);			//clean up resources
			System.GC.SuppressFinalize(this);		//instruct garbage collector to not call finalize
		}

		#region Private Worker Methods
		/// <summary>
		/// Method that invokes each listener of the specified delegate unless a cancellation is pending.
		/// </summary>
		/// <param name="del">delegate to invoke</param>
		/// <param name="args">array of delegate parameters</param>
		private void ProcessDelegate(Delegate del, params object[] args)
		{
			Delegate local = del;
			// Once cancellation is pending, every event routed through here is suppressed. This
			// lasts until ConnectedCallback resets the flag, and a synchronous Connect never
			// resets it.
			if (local == null || this.CancellationPending) 
				return;

			// Each listener is invoked separately, so a GUI target gets marshalled to its own
			// thread while other listeners run on the calling thread.
			Delegate[] delegates = local.GetInvocationList();
			foreach (Delegate cb in delegates)
				InvokeDelegate(cb, args);
		}

		/// <summary>
		/// Method that invokes the specified delegate (on the owners GUI thread if required)
		/// </summary>
		/// <param name="del">Delegate to invoke</param>
		/// <param name="args">array of delegate args</param>
		private void InvokeDelegate(Delegate del, object[] args)
		{
			ISynchronizeInvoke target = del.Target as ISynchronizeInvoke;

			if (target != null)
			{
				if (target.InvokeRequired) 
				{
					try 
					{
						// Exceptions from marshalled GUI handlers are swallowed. Exceptions from
						// direct DynamicInvoke calls propagate to the raiser, wrapped in
						// TargetInvocationException.
						target.Invoke(del, args);
					}
					catch
					{
						//nop
					}
				} 
				else 
				{ 
					del.DynamicInvoke(args);
				}
			}
			else	//this part of the delegate was not a synchronizing target, so we can't synchronize.
			{ 
				del.DynamicInvoke(args);
			}
		}
		#endregion

		#region Private Async Callbacks and Utilities
		/// <summary>
		/// Async callback method invoked when the BeginConnect task is complete.
		/// </summary>
		/// <param name="result">The results of the async operation.</param>
		private void ConnectedCallback(IAsyncResult result)
		{
			// The pending flag is read and reset before EndInvoke, so the completion event reports
			// whether this run was cancelled and the next ConnectAsync starts clean.
			bool cancelled = this.CancellationPending;
			this.CancellationPending = false;

			//Get our delegate
			AsyncResult asyncResult = (AsyncResult)result;
			try
			{
				if (!asyncResult.EndInvokeCalled)
				{
					//Retrieve the delegate.
					ConnectInvoker caller = (ConnectInvoker)asyncResult.AsyncDelegate;
					// EndInvoke rethrows any exception raised by Connect on the worker thread, so
					// the catch reports it as the Error of ConnectCompleted.
					caller.EndInvoke(result);

					ProcessDelegate(this.connectCompleted, new object[] {this, new AsyncCompletedEventArgs(null, cancelled, result.AsyncState)});
				}
			}
			catch (Exception e)
			{
				ProcessDelegate(this.connectCompleted, new object[] {this, new AsyncCompletedEventArgs(e, cancelled, asyncResult.AsyncState)});
			}
			finally
			{
				// IsBusy is cleared in all cases, otherwise a failed connect would block every
				// later ConnectAsync.
				this.IsBusy = false;
			}
		}

		/// <summary>
		/// Async callback method invoked when the BeginSend task is complete.
		/// </summary>
		/// <param name="result">The results of the async operation.</param>
		private void SentCallback(IAsyncResult result)
		{
			//Get our delegate
            AsyncResult asyncResult = (AsyncResult)result;
			try
			{
				if (!asyncResult.EndInvokeCalled)
				{
					//Retrieve the delegate.
					RawSendInvoker caller = (RawSendInvoker)asyncResult.AsyncDelegate;
					string response = caller.EndInvoke(result);

					ProcessDelegate(this.sendCompleted, new object[] {this, new SendCompletedEventArgs(response, null, false, result.AsyncState)});
				}
			}
			catch (Exception e)
			{
				ProcessDelegate(this.sendCompleted, new object[] {this, new SendCompletedEventArgs(null, e, false, asyncResult.AsyncState)});
			}
		}

		/// <summary>
		/// Internal class used to cache pass away user state and the timeout value.
		/// </summary>
		private class AsyncState
		{
			private int timeout;
			private object state;

			internal AsyncState(int timeout, object state)
			{
				this.timeout = timeout;
				this.state = state;
			}

			internal int Timeout
			{
				get {return this.timeout;}
			}

			internal object State
			{
				get { return this.state; }
			}
		}
		#endregion
	}
}

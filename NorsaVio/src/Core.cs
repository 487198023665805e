using System;
using System.Text;
using System.ComponentModel;
using System.Xml.Serialization;

namespace NorsaVio
{
	#region EventArgs

	#region SerialEventArgs.cs
	/// <summary>
	/// SerialEventArgs passed to GC100 object when serial data is received.
	/// </summary>
	public class SerialEventArgs : EventArgs
	{
		private Address address;
		private System.Net.IPAddress ipAddress;
		private byte[] rawBytes;

		// formatting flags
		private bool binToHex;
		private bool binary;
		private Encoding encoding;

		internal SerialEventArgs(byte[] rawBytes, System.Net.IPAddress ipAddress)
		{
			this.rawBytes = rawBytes;
			this.ipAddress = ipAddress;
		}

		internal bool BinToHex
		{
			set { binToHex = value; }
		}

		internal bool Binary
		{
			set { binary = value; }
		}

		internal NorsaVio.Encoding Encoding
		{
			set { encoding = value; }
		}

		/// <summary>
		/// The raw serial bytes that were received.
		/// </summary>
		public byte[] Bytes 
		{
			get { return rawBytes; }
		}

		/// <summary>
		/// The serial data used for matching.  Serial data is encoded based on the input serial mode that was set.
		/// </summary>
		public string SerialData
		{
			get
			{
				if (binToHex)
				{
					// The flags are checked in order, so hex output wins when both binToHex and
					// binary are set. Text decoding is used only when neither is set.
					return Utility.ConvertBytesToHexString(rawBytes);
				}
				else if (binary)
				{
					return Utility.ConvertBytesToDecimalString(rawBytes);
				}
				else
				{
					// Decodes with the encoding set by the internal setter. If it was never set,
					// the enum's default value goes through GetEncoding.
					return Utility.GetEncoding(encoding).GetString(rawBytes);
				}
			}
		}

		/// <summary>
		/// Performs a decode of the rawBytes and returns the decoded string.
		/// </summary>
		public string Decode(System.Text.Encoding encoding)
		{
			// Ignores the formatting flags and the stored encoding, so callers can decode the raw
			// bytes any way they choose.
			return encoding.GetString(rawBytes);
		}

		/// <summary>
		/// The connector that the serial bytes were received on.
		/// </summary>
		public Address Address 
		{
			get { return address; }
			internal set { address = value; }
		}

		public System.Net.IPAddress IPAddress
		{
			get { return ipAddress; }
		}
	}
	#endregion

	#region StateChangedEventArgs.cs
	/// <summary>
	/// StateChangedEventArgs passed to GC100 object when the state of a sensor has changed.
	/// </summary>
	public class StateChangeEventArgs : EventArgs
	{
		private System.Net.IPAddress ipAddress;
		private Address address;
		private bool state;
		
		internal StateChangeEventArgs(Address address, bool state, System.Net.IPAddress ipAddress)
		{
			this.address = address;
			this.state = state;
			this.ipAddress = ipAddress;
		}
        
        /// <summary>
		/// The sensor's address.
		/// </summary>
        public Address Address 
		{ 
			get { return address; }
		}
        
        /// <summary>
        /// The state of the sensor.
        /// </summary>
		public bool State 
		{ 
			get { return state; }
		}

		public System.Net.IPAddress IPAddress 
		{ 
			get { return ipAddress; }
		}
	}
	#endregion

	#region UnknownCommandEventArgs.cs
	/// <summary>
	/// UnknownCommandEventArgs passed to GC100 object when an unknown command is received, for example, as a result of sending a bad CAPTURE string.
	/// </summary>
	public class UnknownCommandEventArgs : EventArgs
	{
		private int errorCode;
		private string message;
		private System.Net.IPAddress ipAddress;

		internal UnknownCommandEventArgs(int errorCode, string message, System.Net.IPAddress ipAddress)
		{
			this.errorCode = errorCode;
			this.message = message;
			this.ipAddress = ipAddress;
		}
        
        /// <summary>
        /// Error code for the unknown command.
        /// </summary>
        public int ErrorCode 
        { 
            get { return errorCode; }
		}
        
        /// <summary>
        /// The message that represents the error code.
        /// </summary>
		public string Message 
		{ 
			get { return message; }
		}

		public System.Net.IPAddress IPAddress 
		{ 
			get { return ipAddress; }
		}
	}
	#endregion

	#region CommandTimeoutEventArgs.cs
	/// <summary>
	/// CommandTimeoutEventArgs passed to GC100 object when a command has timed-out.
	/// </summary>
	public class CommandTimeoutEventArgs : EventArgs
	{
		private Request request;
		private System.Net.IPAddress ipAddress;
		
		internal CommandTimeoutEventArgs(Request request, System.Net.IPAddress ipAddress)
		{
			this.request = request;
			this.ipAddress = ipAddress;
		}
        
        /// <summary>
        /// The Request object that timed-out.
        /// </summary>
        public Request Request 
		{ 
			get { return request; }
		}
        
        /// <summary>
		/// The IP address of the device where the command was sent and timed-out.
		/// </summary>
		public System.Net.IPAddress IPAddress 
		{ 
			get { return ipAddress; }
		}
	}
	#endregion

	#region RawEventArgs.cs
	/// <summary>
	/// RawEventArgs passed to GC100 object when an raw response is received.
	/// </summary>
	public class RawEventArgs : EventArgs
	{
		private System.Net.IPAddress ipAddress;
		private string rawText = string.Empty;

		internal RawEventArgs(string rawText, System.Net.IPAddress ipAddress)
		{
			this.rawText = rawText;
			this.ipAddress = ipAddress;
		}

		/// <summary>
		/// The raw response text.
		/// </summary>
		public string RawText 
		{ 
			get { return rawText; }
		}

		public System.Net.IPAddress IPAddress 
		{ 
			get { return ipAddress; }
		}
	}
	#endregion

    #region GC100EventArgs.cs
    /// <summary>
	/// GC-100EventArgs passed to GC100 object when an event occurs.
	/// </summary>
    public class GC100EventArgs : EventArgs
    {
        private System.Net.IPAddress ipAddress;

        internal GC100EventArgs(System.Net.IPAddress ipAddress)
        {
            this.ipAddress = ipAddress;
        }
        public System.Net.IPAddress IPAddress
        {
            get { return ipAddress; }
        }
    }
    #endregion

	#region GCIRLEventArgs.cs
	/// <summary>
	/// GCIRLEventArgs passed to GC100 object when an event occurs.
	/// </summary>
	public class GCIRLEventArgs : SerialEventArgs
	{
		private string prontoCode;

		internal GCIRLEventArgs(byte[] rawBytes, System.Net.IPAddress ipAddress) : base(rawBytes, ipAddress)
		{
		}

		public string ProntoCode
		{
			get
			{
				// The result is computed on first access and cached. A failure is cached too, so
				// the exception message is kept and returned on every later read.
				if (prontoCode == null)
				{
                    try
                    {
                        // Decompression works on SerialData, so the flags set on this event decide
                        // the input text.
                        string gc = GCIRL.UncompressGCIR(this.SerialData);
                        prontoCode = GCIRL.GCIRToCCF(gc);
                    }
                    catch (Exception ex)
                    {
                        // Callers cannot tell an error from a code except by its content, because
                        // the exception message is returned as ProntoCode.
                        prontoCode = ex.Message;
                    }
				}
				return prontoCode;
			}
		}
	}

    #endregion

	#region SendCompletedEventArgs.cs
	public class SendCompletedEventArgs : AsyncCompletedEventArgs
	{
		private string result;

		internal SendCompletedEventArgs(string result, Exception error, bool cancelled, object userState) : base(error, cancelled, userState)
		{
			this.result = result;
		}

		public string Result
		{
			get { return result; }
		}
	}
	#endregion

	#endregion

	#region Structures and collections

	#region IRPacket.cs
    /// <summary>
    /// Structure that stores information from CompleteIR responses.
    /// </summary>
    [Serializable]
    public struct IRPacket
    {
        private int frequency;
        private int count;
        private int offset;
        private int[] values;

        /// <summary>
        /// Constructs a new IRPacket.
        /// </summary>
        public IRPacket(int frequency, int count, int offset, int[] values)
        {
            this.frequency = frequency;
            this.count = count;
            this.offset = offset;
            this.values = values;
        }

        /// <summary>
        /// Gets or sets the input frequency.
        /// </summary>
        public int Frequency
        {
            get { return this.frequency; }
            set { frequency = value; }
        }

        /// <summary>
        /// Gets or sets the sent signal count.
        /// </summary>
        public int Count
        {
            get { return this.count; }
            set { this.count = value; }
        }

        /// <summary>
        /// Gets or sets the offset value.
        /// </summary>
        public int Offset
        {
            get { return this.offset; }
            set { this.offset = value; }
        }

        /// <summary>
        /// Gets or sets the signal array.
        /// </summary>
        public int[] Values
        {
            get { return values; }
            set { values = value; }
        }
    }
	#endregion

	#region ConnectorCollection.cs
	/// <summary>
	/// ConnectorCollection contains a collection of Connector objects.
	/// </summary>
	[Serializable]
	public class ConnectorCollection<T> : System.Collections.ObjectModel.Collection<T>
        where T : Connector
    {
		/// <summary>
		/// Initializes a new instance of the ConnectorCollection class.
		/// </summary>
        public ConnectorCollection() : base()
		{ }

		/// <summary>
		/// Returns the connector object, matched by Address.
		/// </summary>
		public T this[Address address]
		{
			// Returns null when no connector matches. Address compares by its "m:c" text.
			get { return this.Find(address); }
		}

		/// <summary>
		/// Returns the connector object, matched by FriendlyName.
		/// </summary>
		public T this[string name]
		{
			// Matching is an exact, case-sensitive comparison. The first match wins, so duplicate
			// names hide later connectors.
			get { return this.Find(name); }
		}

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (T c in this)
            {
                sb.AppendFormat("{0}{1}", c, Environment.NewLine);
            }
            return sb.ToString();
        }

        private T Find(string name)
        {
            foreach (T c in this)
            {
                if (c.FriendlyName == name)
                    return c;
            }            
            return null;
        }

        private T Find(Address address)
        {
            foreach (T c in this)
            {
                if (c.Address == address)
                    return c;
            }            
            return null;
        }
    }
	#endregion

	#region Module.cs
	/// <summary>
	/// Module contains information about a module.
	/// <remarks>
	/// This class is read-only because it is autopopulated when a GC100 object is a connected
	/// to a physical device.  In other words, mostly, you can't construct your own Module without using
	/// a constructed GC100 object that is connected to a valid GC100 device, and calling the Update method.
	/// </remarks>
	/// </summary>
	public class Module
	{
		/// <summary>
		/// Identity, hash and equality all derive from ToString(), so two Modules with the same
		/// address, type and version count as equal whatever their connectors or client.
		/// </summary>
		private int moduleAddress;
		private ModuleType moduleType;
		private GC100Client client;
		private ConnectorCollection<Connector> connectors;

		internal string version = string.Empty;

		internal Module(GC100Client client, int moduleAddress, ModuleType moduleType)
		{
			this.client = client;
			this.moduleAddress = moduleAddress;
			this.moduleType = moduleType;
		}

		internal Module(GC100Client client, int moduleAddress, ModuleType moduleType, string version) : this(client, moduleAddress, moduleType)
		{
			this.version = version;
		}

		/// <summary>
		/// The module address.
		/// </summary>
		public int ModuleAddress
		{
			get { return moduleAddress; }
		}

		/// <summary>
		/// The module type.
		/// </summary>
		public ModuleType ModuleType
		{
			get { return moduleType; }
		}

		/// <summary>
		/// The firmware version.
		/// </summary>
		public string Version
		{
			get { return version; }
		}

		/// <summary>
		/// The GC100Client object that contains this module.
		/// </summary>
		internal GC100Client GC100Client
		{
			get { return client; }
			set { client = value; }
		}

		/// <summary>
		/// Returns a collection of connectors within this module.
		/// </summary>
		public ConnectorCollection<Connector> Connectors
		{
			get
			{
				// Created lazily, so a Module never exposes a null collection.
				if (connectors == null)
				{
					connectors = new ConnectorCollection<Connector>();
				}
				return connectors;
			}
		}

		public override string ToString()
		{
			return string.Format("Module {0}; Type: {1}; Version: {2}", moduleAddress, moduleType, version);
		}
		
		/// <summary>
		/// This hash is stable only while version stays unchanged. Version is an internal field, so
		/// changing it after the Module goes into a hashed collection breaks lookup.
		/// </summary>
		public override int GetHashCode()
		{
			return this.ToString().GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj != null && obj is Module)
			{
				if (this.ToString() == ((Module)obj).ToString())
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}
	}
	#endregion

	#endregion

	#region Parsers

	#region Parser.cs
	internal class Parser
	{
		protected Response response;
		protected string responseText = string.Empty;

		internal Parser(Response response)
		{
			this.response = response;
		}

		internal Parser(Response response, string responseText) : this(response)
		{   
			this.responseText = responseText;
		}

		internal Response Response
		{
			get { return response; }
			set { response = value; }
		}

		internal string ResponseText
		{
			get { return responseText; }
			set { responseText = value; }
		}
	}
	#endregion

	#region SerialParser.cs
	/// <summary>
	/// SerialParser parses serial data.
	/// </summary>
	internal sealed class SerialParser : Parser
	{
		private byte[] bytes;

		/// <summary>
		/// Construct a new SerialParser.
		/// </summary>
		internal SerialParser() : base(Response.serial)
		{}

		internal SerialParser(byte[] bytes) : base(Response.serial)
		{
			this.bytes = bytes;
		}

		internal byte[] Bytes
		{
			get { return bytes; }
			set { bytes = value; }
		}
	}
	#endregion

	#region SerialOverflowParser.cs
	/// <summary>
	/// SerialOverflowParser parses a "serial overflow" response.
	/// </summary>
	internal sealed class SerialOverflowParser : Parser
	{
		internal SerialOverflowParser(string responseText) : base(Response.serialoverflow, responseText)
		{}

		internal int GetModuleAddress()
		{
			// Expects a response of the form "word,module" followed by more. Missing fields or a
			// non-numeric field throw.
			string text = ResponseText.Replace("\r", "");
			string[] responseSplit = text.Split(',');
			return int.Parse(responseSplit[1]);
		}
	}
	#endregion

	#region VersionParser.cs
	/// <summary>
	/// VersionParser parses version responses.
	/// </summary>
	internal sealed class VersionParser : Parser
	{
		/// <summary>
		/// Constructs a new VersionParser.
		/// </summary>
		internal VersionParser() : base(Response.version)
		{
		}

		internal VersionParser(string responseText) : base(Response.version)
		{
			this.responseText = responseText;
		}

		internal string GetVersion(int moduleAddress)
		{
			string text = responseText.Replace("\r", "");
			string[] responseSplit = text.Split(',');
			// Returns an empty string unless there are exactly three comma fields. The
			// moduleAddress argument is not used.
			if (responseSplit.Length == 3)
			{
				return responseSplit[2];
			}			
			else
			{
				return "";
			}
		}

		internal void GetVersion(out int moduleAddress, out string version)
		{
			string text = responseText.Replace("\r", "");
			string[] responseSplit = text.Split(',');
			// Unlike the overload above, this one throws when there are fewer than three fields.
			moduleAddress = int.Parse(responseSplit[1]);
			version = responseSplit[2];
		}
	}
	#endregion

	#region CompleteIRParser.cs
	/// <summary>
	/// CompleteIRParser parses completeir and completeir binary responses.
	/// </summary>
	internal sealed class CompleteIRParser : Parser
	{
		/// <summary>
		/// Constructs a new CompleteIRParser.
		/// </summary>
		internal CompleteIRParser() : base(Response.completeir)
		{}

		internal void GetCompleteIR(out Address address, out ushort id)
		{
			string text = ResponseText.Replace("\r", "");
			string[] responseSplit = text.Split(',');
			// Field 1 must be "module:connector" and field 2 must fit a ushort, or parsing throws.
			address = Address.GetAddress(responseSplit[1]);
			id = UInt16.Parse(responseSplit[2]);
		}
	}
	#endregion

	#region StateParser.cs
	/// <summary>
	/// StateParser parses get_state responses.
	/// </summary>
	internal sealed class StateParser : Parser
	{
		private InputState state = InputState.Unknown;
		
		internal StateParser() : base(Response.state)
		{
		}
        
        internal InputState GetState()
        {
            string text = ResponseText.Replace("\r", "");
            string[] responseSplit = text.Split(',');
            // Any third field other than "1" counts as Low. With a field count other than three,
            // the previous state is returned, which starts as Unknown.
            if (responseSplit.Length == 3)
            {
                state = (responseSplit[2] == "1") ? InputState.High : InputState.Low;
            }
            return state;
        }
	}
	#endregion

	#region StateChangeParser.cs
	/// <summary>
    /// StateChangeParser parses statechange responses.
	/// </summary>
	internal sealed class StateChangeParser : Parser
	{
		internal StateChangeParser(string responseText) : base(Response.statechange, responseText)
		{
		}
		
		internal void GetState(out Address address, out bool state)
		{
			string text = ResponseText.Replace("\r", "");
			string[] responseSplit = text.Split(',');
			address = Address.GetAddress(responseSplit[1]);
			// Any non-zero integer means true. A non-numeric field throws.
			state = Convert.ToBoolean(int.Parse(responseSplit[2]));
		}
	}
	#endregion

	#region UnknownCommandParser.cs
	/// <summary>
	/// UnknownCommandParser parses unknowncommand responses.
	/// </summary>
	internal sealed class UnknownCommandParser : Parser
	{
		internal UnknownCommandParser(string responseText) : base(Response.unknowncommand, responseText)
		{}

		internal void GetError(out int errorCode, out string message)
		{
			string text = ResponseText.Replace("\r", "");
			// Splits on spaces, not commas, so the error code must be the second space-separated
			// word.
			string[] responseSplit = text.Split(' ');
			errorCode = int.Parse(responseSplit[1]);
			message = new GC100Errors()[errorCode];
		}
	}
	#endregion

	#region DevicesParser.cs
	/// <summary>
	/// DevicesParser parses responses to "listdevices" commands.
	/// </summary>
	internal sealed class DevicesParser : Parser
	{
		private GC100Client client;

		/// <summary>
		/// Constructs a new DevicesParser.
		/// </summary>	
		/// <remarks>
		/// A DevicesParser is created by the GC100 class.  The GC100 object populates itself based upon the results of the DevicesParser.
		/// </remarks>
		/// <param name="client">
		/// The client assigned to the Module objects that the DevicesParser generates.
		/// </param>
		internal DevicesParser(GC100Client client) : base(Response.devices)
		{
			GC100Client = client;
		}

		/// <summary>
		/// Gets or sets the client assigned to new modules.
		/// </summary>
		internal GC100Client GC100Client
		{
			get { return client; }
			set { client = value; }
		}

		public ModuleCollection GetModules()
		{
			ModuleCollection modules = new ModuleCollection();

			// synthesize module 0
			modules.Add(new Module(this.GC100Client, 0, ModuleType.PwrLan));

			// Removes the footer and splits on carriage returns. Lines that do not have three
			// comma fields are ignored below.
			string[] lines = ResponseText.Replace("\rendlistdevices\r", "").Split('\r');  // trim footer

            // define an offset for serial port IP ports 
            int serialPortBase = this.GC100Client.IPEndPoint.Port; 

			int lineCount = lines.Length;
			for (int i = 0; i < lineCount; i++)
			{
				string[] module = lines[i].Split(',');
				if (module.Length == 3)
				{
                    // note: don't request new versions on the fly as this causes the number of threads to multiply rapidly
                    switch (module[2])
                    {
                        
                        case "1 SERIAL":
                            
                            ModuleType mType = ModuleType.Serial;
		                    
                            System.Net.IPAddress ipa = this.GC100Client.IPEndPoint.Address;
                            // Each serial module gets its own endpoint, one port above the
                            // previous one, counting from the control port. The first serial
                            // module in list order gets port +1, the next +2, and so on.
                            // Reordering the list changes which port each module uses.
                            serialPortBase += 1;
                            System.Net.IPEndPoint ipep = new System.Net.IPEndPoint(ipa, serialPortBase);
                            SerialClient serialClient = new SerialClient(ipep);
                            // Connects synchronously while parsing, so a slow serial port delays
                            // the whole module list. A connect failure propagates out of
                            // GetModules.
                            serialClient.Connect(GC100.Timeout);

                            // Serial modules are bound to their own SerialClient rather than the
                            // main client, so commands for them go to the serial port.
                            Module sm = new Module(serialClient, int.Parse(module[1]), mType);
                            sm.Connectors.Add(new SerialConnector(sm, 1));
                            modules.Add(sm);

                            break;
                        
                        case "3 RELAY":
		                    
                            ModuleType rType = ModuleType.Relay;

		                    Module rm = new Module(this.GC100Client, int.Parse(module[1]), rType);
                            // Connectors are numbered 1 to 3. Index 0 is never created.
                            for (int j = 1; j < 4; j++)
                            {
                                rm.Connectors.Add(new RelayConnector(rm, j));
                            }
                            modules.Add(rm);
                            
                            break;
                    
                        case "3 IR":

                            ModuleType irType = ModuleType.IR;
		                    
                            Module irm = new Module(this.GC100Client, int.Parse(module[1]), irType);
                            for (int j = 1; j < 4; j++)
                            {
                                irm.Connectors.Add(new IRConnector(irm, j));
                            }
                            modules.Add(irm);
                            
                            break;
                            
                        default:

                            break;
                    }
                }
			}
			return modules;
		}
	}
	#endregion

	#region RawParser.cs
	/// <summary>
	/// RawParser parses raw responses.
	/// </summary>
	internal sealed class RawParser : Parser
	{
		/// <summary>
		/// Constructs a new RawParser.
		/// </summary>
		internal RawParser() : base(Response.raw)
		{}

		internal RawParser(string responseText) : base(Response.raw, responseText)
		{
		}
	}
	#endregion

	#endregion
}

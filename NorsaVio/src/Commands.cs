/*
 * Defines the request and reply keywords, the public event delegate signatures, and the command
 * objects that turn calls into device text. Each command method stores its arguments in fields and
 * calls client.Send, which reads Bytes and ToString. A blocking call then reads its result from a
 * lazily created Parser, which the client fills once a reply containing ExcpectedResponse arrives.
 * In GC100Client.Send, commands with wait false are written synchronously and return without any
 * reply.
 */
using System;
using System.Text;
using NorsaVio;

namespace NorsaVio
{
	//enumerations
	#region Enums
	[Serializable]
	public enum Request
	{
		/// <summary>
		/// Member names are written into command text through ToString, as in "getversion,3\r", so
		/// renaming a member changes what is sent.
		/// </summary>
		getdevices	=	0,
		getversion	=	1,
		sendir		=	2,
		stopir		=	3,
		getstate	=	4,
		setstate	=	5,
		sendserial	=	6,
		raw			=	7
}

	internal enum Response
	{
		/// <summary>
		/// ParseResponse compares these names with replies as StartsWith prefixes, so renaming a
		/// member changes which replies are recognised.
		/// </summary>
		devices			=	0,
		devicechange	=	1,
		version			=	2,
		completeir		=	3,
		state			=	4,
		statechange		=	5,
		serial			=	6,
		serialoverflow	=	7,
		unknowncommand	=	8,
		raw				=	9
}
	#endregion

	//delegates
	#region Delegates
	public delegate void GC100Handler(object sender, GC100EventArgs e);
	public delegate void GCIRLHandler(object sender, GCIRLEventArgs e);

	public delegate void StateChangeHandler(object sender, StateChangeEventArgs e);

	public delegate void SerialHandler(object sender, SerialEventArgs e);
	public delegate void SerialOverflowHandler(object sender, SerialOverflowEventArgs e);

	public delegate void RawHandler(object sender, RawEventArgs e);
	public delegate void UnknownCommandHandler(object sender, UnknownCommandEventArgs e);

	public delegate void CommandTimeoutHandler(object sender, CommandTimeoutEventArgs e);
	#endregion

	#region Command Classes
	#region GetDevicesCommand
	/// <summary>
	/// Blocks for a device list: wait is set in the constructor, ToString yields "getdevices\r",
	/// and the wait ends only on a reply containing "endlistdevices\r".
	/// </summary>
	internal sealed class GetDevicesCommand : Command
	{
		public GetDevicesCommand(GC100Client client) : base(client)
		{
			request = Request.getdevices;
			wait = true;
		}

		#region Protected overrides
		internal override Parser Parser
		{
			get {
				if (parser == null)
					parser = new DevicesParser(client); 
			
				return parser;
			}
		}

		internal override string ExcpectedResponse
		{
			get 
			{
				return "endlistdevices\r";
			}
		}
		#endregion 

		#region Methods
		  internal ModuleCollection GetDevices()
		  {
			  // With this set, a list that does not arrive in time makes client.Send throw
			  // GC100Exception instead of returning whatever DevicesParser holds.
			  ThrowTimeoutException = true;

			  client.Send(this);
              return (Parser as DevicesParser).GetModules();
		  }
		#endregion

		#region Overrrides
		public override string ToString()
		{
			return Request + "\r";
		}
		#endregion
	}
	#endregion

	#region GetVersionCommand
	internal sealed class GetVersionCommand : Command
	{
		/// <summary>
		/// Read by both ToString and ExcpectedResponse, so it must be set before client.Send builds
		/// the text.
		/// </summary>
		int moduleAddress;

		#region Constructors
		internal GetVersionCommand(GC100Client client) : base(client)
		{			
			request = Request.getversion;					
		}
		#endregion

		#region Protected overrides
		internal override Parser Parser
		{
			get { 
				if (parser == null)
					parser = new VersionParser(); 
			
				return parser;
			}
		}

		internal override string ExcpectedResponse
		{
			get 
			{
				// With moduleAddress 3 this is "version,3,", which ProcessResponse looks for
				// anywhere in the reply text.
				return string.Format("version,{0},", moduleAddress);
			}
		}
		#endregion 

		#region Methods
		internal string GetVersion(int moduleAddress)
		{
			// wait is set here rather than in the constructor and stays true afterwards, so a
			// later BeginGetVersion on the same object also blocks.
			wait = true;

			this.moduleAddress = moduleAddress;
			
			client.Send(this);
			return (Parser as VersionParser).GetVersion(moduleAddress);
		}

		/// <summary>
		/// This send returns at once only while wait is still false; ParseResponse has no branch
		/// for a version reply, so only RawReceive handlers see it.
		/// </summary>
		internal void BeginGetVersion(int moduleAddress)
		{
			this.moduleAddress = moduleAddress;
			
			client.Send(this);
		}
		#endregion
		#region Overrrides
		public override string ToString()
		{
			// For moduleAddress 3 this gives "getversion,3\r".
			return string.Format("{0},{1}\r", Request, moduleAddress);
		}
		#endregion
	}
	#endregion

	#region SendSerialCommand
	/// <summary>
	/// Carries raw serial bytes rather than command text: Bytes returns the caller's array as
	/// given. The 50 ms timeout applies only if Wait is set, because nothing in this class sets
	/// wait.
	/// </summary>
	internal sealed class SendSerialCommand : Command
	{
		private byte[] serialBytes;
		bool enableIntraCommandDelay;
		int intraCommandDelay;
		Encoding encoding;
		#region Constructors
		internal SendSerialCommand(GC100Client client) : base(client)
		{			
			request = Request.sendserial;	
			timeout = 50;
		}
		#endregion

		#region Properties

		/// <summary>
		/// SerialClient.Send reads this and, when it is true, sleeps IntraCommandDelay milliseconds
		/// while holding its lock, before writing.
		/// </summary>
		internal bool EnableIntraCommandDelay
		{
			get
			{
				return enableIntraCommandDelay;
			}
			set
			{
				enableIntraCommandDelay = value;
			}
		}

		internal int IntraCommandDelay
		{
			get
			{
				return intraCommandDelay;
			}
			set
			{
				intraCommandDelay = value;
			}
		}

		internal Encoding Encoding
		{
			get
			{
				return encoding;
			}
			set
			{
				encoding = value;
			}
		}
		#endregion
		#region Protected overrides
		internal override Parser Parser
		{
			get { 
				if (parser == null)
					parser = new SerialParser(); 
			
				return parser;
			}
		}

		internal override byte[] Bytes
		{
			get
			{
				return serialBytes;
			}
		}
		#endregion 

		#region Methods
		internal void SendAsync(byte[] serialData)
		{
			serialBytes = serialData;
			
			client.Send(this);
		}

		/// <summary>
		/// Returns SerialParser.Bytes, which SerialClient.ProcessResponse fills when a waiting
		/// command receives data; after a timeout, or without Wait, the parser keeps what it held
		/// before.
		/// </summary>
		internal byte[] Send(byte[] serialData)
		{	
			serialBytes = serialData;
			
			client.Send(this);

			return (Parser as SerialParser).Bytes;
		}
		#endregion

		#region Overrrides
		public override string ToString()
		{
            // This text is only for display; the socket is always given Bytes.
            return Utility.GetEncoding(Encoding).GetString(Bytes);
        }
		#endregion
	}
	#endregion

	#region IR Commands
	internal enum IRFormat
	{
		GC100	=	0,
		PRONTO	=	1
	}

	/// <summary>
	/// Builds a sendir line in one of two forms chosen by irFormat: a Pronto CCF string converted
	/// by CCFtoGC, or an IRPacket written field by field. The Send methods wait for a reply
	/// containing "completeir,{address},{id}", while the GetSendIRCommand overloads set the same
	/// fields and only return the text.
	/// </summary>
	internal sealed class SendIRCommand : Command
	{
		#region Locals
		private Address address;
		private string prontoCode;
		private int repeat;
		/// <summary>
		/// ExcpectedResponse includes this id, so a completeir reply is accepted only if it carries
		/// the same address and id.
		/// </summary>
		private ushort id;
		private IRFormat irFormat = IRFormat.PRONTO;
		private IRPacket irPacket;
		#endregion

		#region Constructors
		internal SendIRCommand(GC100Client client) : base(client)
		{			
			request = Request.sendir;			
			wait = true;
		}
		#endregion

		#region Properties
		internal Address Address
		{
			get { return address; }
		}

		internal ushort ID
		{
			get { return id; }
		}
		#endregion

		#region Discovery methods
		//responses are handled as strings
		internal override Parser Parser
		{
			get { 
				if (parser == null)
					parser = new CompleteIRParser(); 
			
				return parser;
			}
		}

		internal override string ExcpectedResponse
		{
			get 
			{
				return string.Format("completeir,{0},{1}", address, id);
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// irFormat must be set before client.Send, because ToString, which Send calls to build
		/// Bytes, picks the format from it.
		/// </summary>
		internal void Send(Address address, string prontoCode, int repeat, ushort id)
		{
			irFormat = IRFormat.PRONTO;
			this.address = address;
			this.prontoCode = prontoCode;
			this.repeat = repeat;
			this.id = id;

			client.Send(this);
		}

		internal void SendIRPacket(Address address, ushort id, IRPacket irPacket)
		{
			irFormat = IRFormat.GC100;

			this.address = address;
			this.id = id;

			this.irPacket = irPacket;

			client.Send(this);
		}

		/// <summary>
		/// Leaves the object set up for the packet format, exactly as SendIRPacket would, without
		/// sending anything.
		/// </summary>
		internal string GetSendIRCommand(Address address, ushort id, IRPacket irPacket)
		{
			irFormat = IRFormat.GC100;

			this.address = address;
			this.id = id;

			this.irPacket = irPacket;

			return ToString();
		}

		internal string GetSendIRCommand(Address address, string prontoCode, int repeat, ushort id)
		{
			irFormat = IRFormat.PRONTO;

			this.address = address;
			this.prontoCode = prontoCode;
			this.repeat = repeat;
			this.id = id;

			return ToString();
		}

		private string CCFtoGC()
		{
			StringBuilder sb = new StringBuilder();
			// Text that Utility.CCFValid refuses is rejected with FormatException before any
			// parsing.
			if (!(Utility.CCFValid(this.prontoCode)))
				throw new FormatException("The input string is not in Pronto CCF format");

			char[] delimiters = new char[1]{' '};
					
			// Splits on single spaces into at most 1024 words; split[1] is read as the frequency
			// word, and the words from index 4 on become the timing list.
			string[] split = this.prontoCode.Split(delimiters, 1024);

			int len = split.Length;
					
			int modfreq = int.Parse((string)split[1],System.Globalization.NumberStyles.HexNumber);
			// Integer arithmetic example: split[1] "006D" is 109, so 41450/109 = 380, +5 = 385,
			// /10 = 38, *1000 = 38000. A zero word throws DivideByZeroException.
			int freq = ((41450/modfreq)+5)/10*1000; //quick way to round to nearest 1000
					
			// The trailing 1 is a fixed field, so the line starts
			// "sendir,{address},{id},38000,{repeat},1".
			sb.AppendFormat("{0},{1},{2},{3},{4},1", this.Request, address, id, freq, repeat);
					
			int thisint = 0;
					
			// Words at indexes 2 and 3 are skipped; each later word is converted from hex to
			// decimal, so "0155" is written as ",341".
			for (int x=4;x<len;x++)
			{
				thisint = int.Parse((string)split[x],System.Globalization.NumberStyles.HexNumber);
				sb.AppendFormat(",{0}", thisint);
			}

			return sb.ToString();
		}

		private string FormatIRPacket()
		{
			StringBuilder sb = new StringBuilder();
			
			// Frequency, Count and Offset are copied straight from the packet, followed by each
			// entry of Values in order.
			sb.AppendFormat("{0},{1},{2},{3},{4},{5}",
				this.Request, address, id, irPacket.Frequency, irPacket.Count, irPacket.Offset);

			for (int i = 0; i < irPacket.Values.Length; ++i)
				sb.AppendFormat(",{0}", irPacket.Values[i]);

			return sb.ToString();
		}
		#endregion

		#region Overrrides
		public override string ToString()
		{
			// The last setter method called decides the format, because each one overwrites
			// irFormat; the "\r" ends the line.
			if (irFormat == IRFormat.PRONTO)
				return CCFtoGC() + "\r";
			else
				return FormatIRPacket() + "\r";
		}
		#endregion
	}
	#endregion

	#region StopIRCommand
	/// <summary>
	/// wait is false, so StopIR returns without reading any reply; the text is
	/// "stopir,{address}\r".
	/// </summary>
	internal sealed class StopIRCommand : Command
	{
		#region Locals
		private Address address;
		#endregion

		#region Constructors
		internal StopIRCommand(GC100Client client) : base(client)
		{			
			request = Request.stopir;		
			wait = false;
		}
		#endregion

		#region Methods		
		internal void StopIR(Address address)
		{
			this.address  = address; 

			client.Send(this);
		}
		#endregion

		#region Overrrides
		public override string ToString()
		{
			return string.Format("{0},{1}\r", Request, address);
		}
		#endregion
	}
	#endregion

	#endregion

	#region Relay Commands
	internal enum InputState
	{
		On		=	0,
		Off		=	1,
		Unknown	=	2,
		High	=	On,
		Low		=	Off
	}
	#region GetInitialStateCommand
	/// <summary>
	/// Blocks on "getstate,{address}\r" until a reply containing "state,{address}," arrives; with
	/// throwTimeoutException set, client.Send throws GC100Exception if none arrives in time.
	/// </summary>
	internal sealed class GetInitialStateCommand : Command
	{
		#region Locals
		private Address address;
		#endregion 

		#region Constructors
		internal GetInitialStateCommand(GC100Client client) : base(client)
		{			
			request = Request.getstate;		
			wait = true;
		}
		#endregion

		#region Discovery methods
		internal override Parser Parser
		{
			get { 
				if (parser == null)
					parser = new StateParser(); 
			
				return parser;
			}
		}

		internal override string ExcpectedResponse
		{
			get 
			{
				// A reply that matches this completes the command and is not passed to
				// ParseResponse, so it raises no RelayChange event.
				string s = string.Format("state,{0},", address);
				return s;
			}
		}
		#endregion

		#region Methods		
		internal InputState GetInitialState(Address address)
		{
			throwTimeoutException = true;

			this.address = address;
			
			client.Send(this);
			
			// The state comes from StateParser, which received the matched reply through
			// ResponseText.
			return (this.Parser as StateParser).GetState();
		}
		
		#endregion

		#region Overrrides
		public override string ToString()
		{
			return string.Format("{0},{1}\r", Request, address);
		}
		#endregion
	}
	#endregion

	#region SetStateCommand
	/// <summary>
	/// wait is false, so GC100Client writes the line synchronously and never stores this as its
	/// pending command. Its Parser and ExcpectedResponse are not consulted on that path, and any
	/// state reply goes to ParseResponse as a relay change.
	/// </summary>
	internal sealed class SetStateCommand : Command
	{
		#region Locals
		private int  activated;
		private Address address;
		#endregion

		#region Constructors
		internal SetStateCommand(GC100Client client) : base(client)
		{			
			request = Request.setstate;	
			wait = false;
		}
		#endregion

		#region Discovery methods
		internal override Parser Parser
		{
			get { 
				if (parser == null)
					parser = new StateParser(); 
			
				return parser;
			}
		}

		internal override string ExcpectedResponse
		{
			get 
			{
				return string.Format("state,{0},", address);
			}
		} 
		#endregion

		#region Methods
		internal void SetState(Address address, bool activated)
		{
			// true becomes 1 and false becomes 0, giving for example "setstate,{address},1\r".
			this.activated = activated == true ? 1 : 0;
			this.address = address;
			
			client.Send(this);
		}

		internal string GetSetStateCommand(Address address, bool activated)
		{
			this.activated = activated == true ? 1 : 0;
			this.address = address;

			return ToString();
		}

		#endregion

		#region Overrrides
		public override string ToString()
		{
			return string.Format("{0},{1},{2}\r", Request, address, activated);
		}
		#endregion
	}
	#endregion
	#endregion

	#region Raw Command
	#region SendRawCommand
	/// <summary>
	/// Sends the caller's text as given, since ToString adds no "\r". Request.raw makes
	/// ProcessResponse complete this command on the first reply, whatever it contains.
	/// </summary>
	internal sealed class SendRawCommand : Command
	{

		string rawText = string.Empty;

		#region Constructors
		internal SendRawCommand(GC100Client client) : base(client)
		{			
			request = Request.raw;					
		}
		#endregion

		#region Inherit Objects
		internal override Parser Parser
		{
			get { 
				if (parser == null)
					parser = new RawParser(); 
			
				return parser;
			}
		}
		#endregion 

		#region Methods
		internal void Send(String rawText)
		{
			// Empty text is ignored without sending; a null string throws NullReferenceException
			// here.
			if (rawText.Length <= 0)
				return;

			this.rawText = rawText;

			client.Send(this);
		}

		internal string Send(String rawText, int millisecondsTimeout)
		{
			if (rawText.Length <= 0)
			{
				return String.Empty;
			}
			else
			{
				// wait, throwTimeoutException and timeout stay set on the object, so a later
				// Send(String) on the same object also blocks and can throw.
				wait = true;
				this.rawText = rawText;
				throwTimeoutException = true;
				this.timeout = millisecondsTimeout;

				client.Send(this);

				return (Parser as RawParser).ResponseText;
			}		
		}
		#endregion

		#region Overrrides
		public override string ToString()
		{
			return rawText;
		}
		#endregion
	}
	#endregion
	#endregion
}

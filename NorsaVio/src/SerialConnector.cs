using System;
using System.Text;
using System.Net;
using System.Xml;
using NorsaVio;

namespace NorsaVio
{
	#region SerialConnector node class
	/// <summary>
	/// SerialConnector encapsulates a GC-100 Serial connector. 
	/// </summary>
	/// <remarks>
	/// SerialConnector provides data translation and event notification to applications for serial port input from a GC-100
	/// serial port. The SerialConnector has several associated properties. The events on the SerialConnector are raised
	/// as serial data arrives from the module.
	/// </remarks>
	[Serializable()]
	public class SerialConnector : Connector
	{		
		#region Declarations
		
		/// <summary>
		/// Copied from the client's endpoint port at construction; it never changes afterwards and
		/// is not serialized.
		/// </summary>
		int port;
		bool enableReceive = true;
		bool breakLineOnChar = true;
		bool hexToBin;
		bool binToHex;
		bool enableIntraCommandDelay;
		int intraCommandDelay;
		string script = string.Empty;
		/// <summary>
		/// Default receive terminator is the single byte 13; the setter restores this whenever it
		/// is given null or an empty array.
		/// </summary>
		byte[] rxTerminators = new byte[] {13};
		byte[] txTerminators = new byte[] {};
		/// <summary>
		/// Count of consecutive terminator bytes matched so far; reset to zero on a mismatch, on a
		/// full match and by DiscardReadBuffer.
		/// </summary>
		int found = 0;
		/// <summary>
		/// Kept within 1 to 1024 by the LineSize setter.
		/// </summary>
		int lineSize = 1;
		/// <summary>
		/// Never below 4096; the setter raises smaller values to 4096.
		/// </summary>
		int readBufferSize = 4096;
		bool enableScripting;
		bool binary;
		/// <summary>
		/// Accumulates the bytes of one line until SendEvents fires and clears it.
		/// </summary>
		System.Collections.Generic.List<byte> rxBuffer = new System.Collections.Generic.List<byte>(255);
		Encoding encoding;
		SerialHandler SerialReceiveEvent;
		GCIRLHandler GCIRLReceiveEvent;

		#region Events

		/// <summary>
		/// Fires every time some serial data is received based on the settings of RxTerminators, LineSize and BreakLineOnChar 
		/// properties. Received data may contain a string or unterminated data.
		/// </summary>
		/// <seealso cref="SerialEventArgs"/>
		/// <seealso cref="SerialEventArgs.SerialData">SerialEventArgs.SerialData property (this event)</seealso>
		/// <seealso cref="SerialEventArgs.Bytes">SerialEventArgs.Bytes property (this event)</seealso>
		/// <seealso cref="SerialEventArgs.IPAddress">SerialEventArgs.IPAddress property (this event)</seealso>
		/// <seealso cref="SerialEventArgs.Address">SerialEventArgs.Address property (this event)</seealso>
#region SerialReceive event
		internal event SerialHandler SerialReceive 
		{
			// Synchronized add and remove lock on the instance, so subscribers can be attached
			// from several threads at once.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { SerialReceiveEvent += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { SerialReceiveEvent -= value; }
		}
#endregion

		/// <summary>
		/// Fires every time some GC-IRL data received based on the settings of RxTerminators, LineSize and BreakLineOnChar 
		/// properties. The event is raised only if this cooresponding serial connector is programmed as IRL in.
		/// </summary>
		/// <seealso cref="GCIRLEventArgs"/>
		/// <seealso cref="GCIRLEventArgs.Data">GCIRLEventArgs.Data property (this event)</seealso>
		/// <seealso cref="GCIRLEventArgs.Bytes">GCIRLEventArgs.Bytes property (this event)</seealso>
		/// <seealso cref="GCIRLEventArgs.IPAddress">GCIRLEventArgs.IPAddress property (this event)</seealso>
		/// <seealso cref="GCIRLEventArgs.Address">GCIRLEventArgs.Address property (this event)</seealso>
#region GCIRLReceive event
		internal event GCIRLHandler GCIRLReceive 
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { GCIRLReceiveEvent += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { GCIRLReceiveEvent -= value; }
		}
#endregion
		#endregion //Events

		#endregion //Declarations

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the SerialConnector.
		/// </summary>
		public SerialConnector() {}
		/// <summary>
		/// Subscribes to the module's client, which must be a SerialClient or the cast throws
		/// InvalidCastException.
		/// </summary>
		internal SerialConnector(Module m, int connectorAddress) : base(m, connectorAddress) 
		{
			// The port of the client endpoint is recorded as this connector's port.
			this.port = m.GC100Client.IPEndPoint.Port;
			((SerialClient)m.GC100Client).SerialReceive += new NorsaVio.SerialHandler(this.OnSerialReceive);
		}

		internal SerialConnector(Module m, int connectorAddress, string friendlyName) 
			: this(m, connectorAddress) 
		{
			this.FriendlyName = friendlyName;
		}
		#endregion

		#region Properties
		// Property/Attribute
		/// <summary>
		/// Gets the port number of the serial connector.
		/// </summary>
#region Port property
		[System.Xml.Serialization.XmlIgnore]
		public int Port 
		{
			get { return port; }
		}
#endregion

		/// <summary>
		/// Gets or sets the Hex to ASCII flag.
		/// </summary>
#region HexToBin property
		public bool HexToBin 
		{
			get { return hexToBin; }
			set { hexToBin = value; }
		}
#endregion

		/// <summary>
		/// Gets or sets the ASCII to Hex flag.
		/// </summary>
#region BinToHex property
		public bool BinToHex 
		{
			get { return binToHex; }
			set { binToHex = value; }
		} // endregion BinToHex
#endregion

		/// <summary>
		/// Gets or sets the IntraCommandDelay flag.
		/// </summary>
#region EnableIntraCommandDelay property
		public bool EnableIntraCommandDelay 
		{
			get { return enableIntraCommandDelay; }
			set { enableIntraCommandDelay = value; }
		}
#endregion

		/// <summary>
		/// Gets or sets the delay between each character sent to the serial port in millisecond.
		/// </summary>
#region IntraCommandDelay property
		public int IntraCommandDelay 
		{
			get { return intraCommandDelay; }
			set { intraCommandDelay = value; }
		}
#endregion

		/// <summary>
		/// Gets or sets the flag indicating whether this SerialConnector will handle receiving serial data.
		/// </summary>
#region EnableReceive property
		public bool EnableReceive 
		{
			get { return enableReceive; }
			set { enableReceive = value; }
		}
#endregion

		/// <summary>
		/// Gets or sets the size in bytes of the read buffer.
		/// </summary>
		/// <remarks>At least 4K of read buffer is used.  Increase the buffer size to allow 
		/// for larger data packets.
		/// </remarks>
#region ReadBufferSize property
		public int ReadBufferSize 
		{
			get { return readBufferSize; }
			// Values below 4096 are raised to 4096 rather than rejected; for example, 100 becomes
			// 4096.
			set 
			{
				if( value < 4096 )
				{
					readBufferSize = 4096;
				}
				else
				{
					readBufferSize = value;
				}
			}
		}
#endregion

		/// <summary>
		/// Gets or sets a flag indicating whether this SerialConnector will control the module's scripting system 
		/// in response to input from the serial port.
		/// </summary>
#region EnableScripting property
		public bool EnableScripting 
		{
			get { return this.enableScripting; }
			set { this.enableScripting = value; }
		}
#endregion

		/// <summary>
		/// Gets or sets the IR Tutor script to execute.
		/// </summary>
		/// <value>Supported operators are: ON &lt;trigger value&gt; DO &lt;IR Tutor command&gt;, ON ANY DO &lt;IR Tutor command&gt;, INIT DO &lt;IR Tutor command&gt;</value>
#region Script property
		public string Script 
		{
			get { return script; }
			set { script = value; }
		}
#endregion

		/// <summary>
		/// Gets or sets the termination bytes expected to mark the completion of an inbound serial command.
		/// </summary>
#region RxTerminators property
		public byte[] ReceiveTerminators 
		{
			get 
			{ 
				return rxTerminators; 
			}
			set 
			{ 
				// A null or empty array falls back to CR (13), so terminator matching always has
				// at least one byte to compare.
				if( value == null || value.Length == 0 )
				{
					rxTerminators = new byte[] {13};
				}
				else
				{
					rxTerminators = value;
				}
			}
		}
#endregion

		/// <summary>
		/// Gets or sets the indicator of whether termination bytes are expected in the input stream.
		/// </summary>
#region BreakLineOnChar property
		public bool BreakLineOnChar 
		{
			get 
			{ 
				return breakLineOnChar; 
			}
			set 
			{ 
				breakLineOnChar = value;
				// Replaces the buffer, so any partially received line is discarded; the capacity
				// is only an initial size hint.
				rxBuffer = new System.Collections.Generic.List<byte>(value ? 1 : this.lineSize);
			}
		}
#endregion

		/// <summary>
		/// Gets or sets a flag indicating whether the incoming stream is binary or text based.
		/// </summary>
#region Binary property
		public bool Binary 
		{
			get { return this.binary; }
			set { this.binary = value; }
		}
#endregion

		/// <summary>
		/// Gets or sets the number of characters to be expected per event.  Defaults to 1; values are limited to the range 1 to 1024.
		/// </summary>
#region LineSize property
		public int LineSize 
		{
			get { return lineSize; }
			set 
			{ 
				// Out-of-range values are clamped, not rejected: 0 becomes 1 and 2000 becomes
				// 1024.
				if( value < 1 )
				{
					lineSize = 1;
				}
				else if( value > 1024 )
				{
					lineSize = 1024;
				}
				else
				{
					lineSize = value;
				}
				// Setting LineSize also drops any partially received data, as BreakLineOnChar
				// does.
				rxBuffer = new System.Collections.Generic.List<byte>(BreakLineOnChar ? 1 : lineSize);
			}
		}
#endregion

		/// <summary>
		/// Gets or sets the termination bytes to append onto all outbound serial commands
		/// </summary>
#region TransmitTerminators property
		public byte[] TransmitTerminators 
		{
			get { return txTerminators; }
			set 
			{ 
				// Null becomes an empty array so the send paths can read its length without a null
				// check.
				if( value == null )
				{
					txTerminators = new byte[0];
				}
				else
				{
					txTerminators = value; 
				}
			}
		}
#endregion

		/// <summary>
		/// Gets or sets the text encoding scheme
		/// </summary>
#region Encoding property
		public Encoding Encoding
		{
			get { return this.encoding; }
			set { this.encoding = value;}
		}
#endregion

		#endregion //Properties

		#region Methods
		#region public methods
		// Function			
		/// <summary>
		/// Sends serial data from the GC-100 Serial connector.
		/// </summary>
		/// <param name="serialData">An array of bytes that will be sent out the serial port.</param>
		/// <exception cref="ArgumentNullException"><paramref name="serialData"/> is a null reference (Nothing in Visual Basic). </exception>
#region Send(byte[] serialData) method
		public void Send(byte[] serialData)
		{
			// Without a client this method does nothing and raises no error.
			if( this.Module.GC100Client != null )
			{
				SendSerialCommand cmd = new SendSerialCommand( this.Module.GC100Client );
				cmd.Encoding = this.Encoding;
				cmd.EnableIntraCommandDelay = this.enableIntraCommandDelay;
				cmd.IntraCommandDelay = this.intraCommandDelay;
				cmd.SendAsync (serialData);
			}
		}
#endregion

		/// <summary>
		/// Sends serial data from the GC-100 Serial connector and optionally waits for a response to the transmitted data.
		/// </summary>
		/// <param name="serialData">An array of bytes that will be sent out the serial port.</param>
		/// <param name="millisecondsTimeout">The number of milliseconds to wait before the request times out. Use -1 to set the timeout to infinite.</param>
		/// <returns>An array of bytes representing the data sent back from the Module after it processed the Serial data.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="serialData"/> is a null reference (Nothing in Visual Basic). </exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="millisecondsTimeout"/> is out of range (is less than -1).</exception>
		/// <exception cref="WebException">A timeout occurred while processing the request.</exception>
#region Send(byte[] serialData, int millisecondsTimeout) method
		public byte[] Send(byte[] serialData, int millisecondsTimeout)
		{
			// Returns null when the module has no client, so callers must allow for a null reply.
			if( this.Module.GC100Client != null )
			{
				SendSerialCommand cmd = new SendSerialCommand( this.Module.GC100Client );
				
				cmd.Encoding = this.Encoding;
				cmd.Wait = true;
				cmd.Timeout = millisecondsTimeout;
				cmd.EnableIntraCommandDelay = this.enableIntraCommandDelay;
				cmd.IntraCommandDelay = this.intraCommandDelay;
				return cmd.Send( serialData );
			}
			return null;
		}
#endregion

		/// <summary>
		/// Sends serial data from the GC-100 Serial connector.
		/// </summary>
		/// <param name="serialData">A string that contains serial data to send out this serial port.</param>
		/// <exception cref="ArgumentNullException"><paramref name="serialData"/> is a null reference (Nothing in Visual Basic).</exception>
#region Send(string serialData) Method
		public void Send(string serialData)
		{
			// A null string is ignored silently here, although the documentation lists
			// ArgumentNullException.
			if( this.Module.GC100Client != null && serialData != null )
			{
				string encodedCommand = serialData;
				SendSerialCommand cmd = new SendSerialCommand( this.Module.GC100Client );
				cmd.Encoding = this.Encoding;
				cmd.EnableIntraCommandDelay = this.enableIntraCommandDelay;
				cmd.IntraCommandDelay = this.intraCommandDelay;
				// In hex mode the terminators are appended as hex text before the whole string is
				// decoded, so terminator bytes go out as raw bytes and not as encoded text.
				if( this.HexToBin )
				{
					if( this.TransmitTerminators.GetLength(0) > 0 )
					{
						encodedCommand += Utility.ConvertBytesToHexString(this.TransmitTerminators);
					}
					byte[] hexCmd = Utility.GetBytesFromHexString( encodedCommand );
					// If the hex decoding yields no bytes, nothing is sent.
					if( hexCmd.Length > 0 )
					{
						cmd.SendAsync( hexCmd );
					}
				}
				else
				{
					// The buffer is sized as the encoded text plus the terminators; for example,
					// "AB" in a one-byte encoding with terminator {13} gives 3 bytes.
					int bytecount = Utility.GetEncoding(this.encoding).GetByteCount(encodedCommand);
					if( this.TransmitTerminators.GetLength(0) > 0 )
					{
						bytecount += this.TransmitTerminators.GetLength(0);
					}
					byte[] charCmd = new byte[bytecount];
					byte[] charEncodedCommand = Utility.GetEncoding(this.encoding).GetBytes( encodedCommand );
					int i=0;
					while( i <= charEncodedCommand.GetUpperBound(0) )
					{
						charCmd[i] = charEncodedCommand[i];
						i++;
					}
					if( this.TransmitTerminators.GetLength(0) > 0 )
					{
						int tx = 0;
						// Terminators are written after the encoded text, continuing from index i.
						while( tx <= this.TransmitTerminators.GetUpperBound(0) )
						{
							charCmd[i] = this.TransmitTerminators[tx];
							tx++;
							i++;
						}
					}
					cmd.SendAsync( charCmd );
				}
			}
		}
#endregion
		
		/// <summary>
		/// Sends serial data from the GC-100 Serial connector and optionally waits for a response to the transmitted data.
		/// </summary>
		/// <param name="serialData">A string that contains serial data to send out this serial port.</param>
		/// <param name="millisecondsTimeout">The number of milliseconds to wait before the request times out. Use -1 to set the timeout to infinite.</param>
		/// <returns>The data sent back from the Module after it processed the Serial data.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="serialData"/> is a null reference (Nothing in Visual Basic).</exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="millisecondsTimeout"/> is out of range (is less than -1).</exception>
		/// <exception cref="WebException">A timeout occurred while processing the request.</exception>
#region Send(string serialData, int millisecondsTimeout) Method
		public byte[] Send(string serialData, int millisecondsTimeout)
		{
			// With a client present, an empty hex result falls through and returns null without
			// sending anything.
			if( this.Module.GC100Client != null && serialData != null )
			{
				string encodedCommand = serialData;
				SendSerialCommand cmd = new SendSerialCommand( this.Module.GC100Client );
				cmd.Encoding = this.Encoding;
				cmd.Wait = true;
				cmd.Timeout = millisecondsTimeout;
				cmd.EnableIntraCommandDelay = this.enableIntraCommandDelay;
				cmd.IntraCommandDelay = this.intraCommandDelay;
				if( this.HexToBin )
				{
					if( this.TransmitTerminators.GetLength(0) > 0 )
					{
						encodedCommand += Utility.ConvertBytesToHexString(this.TransmitTerminators);
					}
					byte[] hexCmd = Utility.GetBytesFromHexString( encodedCommand );
					if( hexCmd.Length > 0 )
					{
						return cmd.Send( hexCmd );
					}
				}
				else
				{
					int bytecount = Utility.GetEncoding(this.encoding).GetByteCount(encodedCommand);
					if( this.TransmitTerminators.GetLength(0) > 0 )
					{
						bytecount += this.TransmitTerminators.GetLength(0);
					}
					byte[] charCmd = new byte[bytecount];
					byte[] charEncodedCommand = Utility.GetEncoding(this.encoding).GetBytes( encodedCommand );
					int i=0;
					while( i <= charEncodedCommand.GetUpperBound(0) )
					{
						charCmd[i] = charEncodedCommand[i];
						i++;
					}
					if( this.TransmitTerminators.GetLength(0) > 0 )
					{
						int tx = 0;
						while( tx <= this.TransmitTerminators.GetUpperBound(0) )
						{
							charCmd[i] = this.TransmitTerminators[tx];
							tx++;
							i++;
						}
					}
					return cmd.Send( charCmd );
				}
			} 
			else 
			{
				return null;
			}
			return null;
		}
#endregion

		/// <summary>
		/// Empties the serial connector read buffer without processing its contents.
		/// </summary>
#region DiscardReadBuffer method
		public void DiscardReadBuffer() 
		{
			// Also resets the terminator match count so that a partial match does not carry over
			// into new data.
			rxBuffer.Clear();
			found = 0;
		}
#endregion
		#endregion //public methods

		#region internal methods
		internal override string GetInfo()
		{
			return string.Format("{0}; Port: {1}", this.FriendlyName, this.Port);
		}

		internal override void GetXMLInfo(XmlTextWriter writer)
		{
			writer.WriteStartElement("SerialConnector");
			writer.WriteElementString("Address", this.Address.ToString());
			writer.WriteElementString("Port", this.Port.ToString());
			writer.WriteElementString("FriendlyName", this.FriendlyName);
			writer.WriteElementString("Description", this.Description);
			writer.WriteElementString("HexToBin", this.hexToBin.ToString());
			writer.WriteElementString("BinToHex", this.binToHex.ToString());
			writer.WriteElementString("EnableIntraCommandDelay", this.enableIntraCommandDelay.ToString());
			writer.WriteElementString("IntraCommandDelay", this.IntraCommandDelay.ToString());
			writer.WriteElementString("EnableReceive", this.enableReceive.ToString());
			writer.WriteElementString("ReadBufferSize", this.readBufferSize.ToString());
			writer.WriteElementString("EnableScripting", this.enableScripting.ToString());
			writer.WriteElementString("ReceiveTerminators", Utility.ConvertBytesToHexString(this.rxTerminators));
			writer.WriteElementString("BreakLineOnChar", this.breakLineOnChar.ToString());
			writer.WriteElementString("Binary", this.binary.ToString());
			writer.WriteElementString("LineSize", this.lineSize.ToString());
			writer.WriteElementString("TransmitTerminators", Utility.ConvertBytesToHexString(this.txTerminators));
			// A null Encoding is written as an empty element.
			writer.WriteElementString("Encoding", (this.Encoding != null ? this.Encoding.ToString() : string.Empty));
			writer.WriteEndElement();
		}

#region SerialClient event delegate
		private void OnSerialReceive(object sender, SerialEventArgs e)
		{
			// Incoming data is dropped, not buffered, while receive is disabled or while no
			// SerialReceive handler is attached.
			if (this.enableReceive)
			{
				if (this.SerialReceiveEvent != null)
				{
					// In binary mode each received chunk is raised whole, ignoring terminators and
					// LineSize.
					if (this.Binary)
					{
						this.SendEvents(e.Bytes, e.IPAddress);
					}
					else
					{
						foreach (byte b in e.Bytes)
						{
							this.OnByteReceived(b, e.IPAddress);
						}
					}
				}
			}
		}

		private void OnByteReceived( byte b, System.Net.IPAddress ipAddress )
		{
			// Fixed-length mode: the event fires when the buffer reaches LineSize bytes in hex
			// mode, or LineSize characters otherwise.
			if( !this.BreakLineOnChar )
			{
				// break on LineSize not terminator
				// Hex not ASCII
				if( this.BinToHex ) 
				{
					// The event fires when this byte completes LineSize bytes; SendEvents then
					// clears the buffer. This branch never checks ReadBufferSize.
					if( this.rxBuffer.Count == this.LineSize - 1 )
					{
						rxBuffer.Add(b);
						this.SendEvents(rxBuffer.ToArray(), ipAddress);
					}
					else 
					{
						rxBuffer.Add(b);
					}
				} 
					// ASCII and not Hex
				else 
				{
					// Once the buffer reaches ReadBufferSize, further bytes are dropped until it
					// is cleared.
					if( this.rxBuffer.Count < this.ReadBufferSize )
					{
						rxBuffer.Add( b );
						// Counts decoded characters rather than bytes, so a multi-byte character
						// counts as one toward LineSize once all its bytes are in.
						if( Utility.GetEncoding(this.Encoding).GetDecoder().GetCharCount(rxBuffer.ToArray(), 0, rxBuffer.Count, false) == this.LineSize)
						{
							this.SendEvents(rxBuffer.ToArray(), ipAddress);
						}									
					}
				}
			}
				// Break on receive terminator
			else if( this.ReceiveTerminators.GetLength(0) > 0 )
			{
				if( this.rxBuffer.Count >= this.ReadBufferSize )
				{
					this.DiscardReadBuffer();
				}
				this.rxBuffer.Add( b );
				// Compares against the next expected terminator byte; Min keeps the index in
				// range.
				if(	b == this.ReceiveTerminators[System.Math.Min(this.ReceiveTerminators.GetUpperBound(0),found)] )
				{
					if( ++found == this.ReceiveTerminators.GetLength(0) )
					{
						// The line delivered to handlers excludes the terminator bytes; for
						// example, buffer "OK\r" with {13} gives "OK".
						byte[] rxBytes = new byte[this.rxBuffer.Count - rxTerminators.GetLength(0)];
						for (int i=0; i<(this.rxBuffer.Count - this.rxTerminators.GetLength(0)); i++)
						{
							rxBytes[i] = this.rxBuffer[i];
						}
						this.SendEvents(rxBytes, ipAddress );
						found = 0;  // Reset Termination counter
					}
				}
				else
				{
					// A mismatch restarts matching, but the byte stays in the buffer as data.
					found = 0;
				}
			}
		}

		private void SendEvents(byte[] bytes, System.Net.IPAddress ipAddress) 
		{
			SerialEventArgs args = new SerialEventArgs(bytes, ipAddress);
			args.Encoding = this.Encoding;
			args.BinToHex = this.BinToHex;
			args.Binary = this.Binary;
			args.Address = this.Address;
            // Invoked without a null check; the callers only reach here after checking
            // SerialReceiveEvent.
            SerialReceiveEvent(this, args);
			if (!this.Binary)
			{
				// Text lines that begin with "GC-IRL" are also raised as GCIRL events, after the
				// serial event.
				if (GCIRLReceiveEvent != null && args.SerialData.StartsWith("GC-IRL"))
				{
					NorsaVio.GCIRLEventArgs irl = new NorsaVio.GCIRLEventArgs(bytes, ipAddress);
					irl.Encoding = this.Encoding;
					irl.BinToHex = this.BinToHex;
					irl.Address = this.Address;
					GCIRLReceiveEvent( this, irl );
				}
			}
			// Clearing happens after both events, so handlers run before the buffer is reused.
			this.rxBuffer.Clear();
		}
#endregion
		#endregion //internal methods
		#endregion
	} // end of SerialConnector
	#endregion
}

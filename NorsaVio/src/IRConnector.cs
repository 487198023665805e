using System;
using System.Net;
using System.Xml;
using NorsaVio;

namespace NorsaVio
{
	/// <summary>
	/// IRConnector encapsulates a GC-100 IR connector. 
	/// </summary>
	/// <remarks>
	/// IRConnector provides data translation and event notification to applications for IR input or outputs from a GC-100
	/// IR connector port. The IRConnector has several associated properties.
	/// </remarks>
	[Serializable()]
	public class IRConnector : Connector
	{
		#region Declarations

		// Property/Attribute Delegates
		private System.ComponentModel.AsyncCompletedEventHandler SendIRCompletedEvent;

		/// <summary>
		/// Static, so command IDs are shared by every IRConnector in the process.
		/// </summary>
		private static ushort id;
		internal ConnectorType connectorType = NorsaVio.ConnectorType.Unknown;
		internal InputState state = InputState.Unknown;

		#region Events
		/// <summary>
		/// Occurs when an asynchronous Send operation completes or is cancelled.
		/// </summary>
#region SendIRCompleted event delegate
		internal event System.ComponentModel.AsyncCompletedEventHandler SendIRCompleted 
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { this.SendIRCompletedEvent += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { this.SendIRCompletedEvent -= value; }
		}
#endregion
		#endregion //Events

		#endregion //Declarations

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the IRConnector.
		/// </summary>
		public IRConnector() {}

		internal IRConnector(Module m, int connectorAddress)
			: base(m, connectorAddress) {}

		internal IRConnector(Module m, int connectorAddress, string friendlyName)
			: this(m, connectorAddress) 
		{
			this.FriendlyName = friendlyName;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the allowed mode of operation 
		/// </summary>
		/// <value>IROut or SensorIn</value>
#region ConnectorType
		[System.Xml.Serialization.XmlIgnore()]
		public ConnectorType ConnectorType
		{
			get { return this.connectorType; }
		}
#endregion

		/// <summary>
		/// ON or OFF
		/// </summary>
#region Status
		[System.Xml.Serialization.XmlIgnore()]
		public bool State
		{
			get 
			{
				// Unknown and any other non-On state are reported as false.
				if( this.state != InputState.On ) 
				{
					return false;
				}
				else 
				{
					return true;
				}
			}
		}
#endregion
		#endregion //Properties

		#region Methods
		#region public methods

		/// <summary>
		/// Sends the specified iR packet asynchronously.
		/// </summary>
		/// <param name="irPacket">The IR Packet to send.</param>
		/// <param name="millisecondsTimeout">The number of milliseconds to wait before the request times out. Use -1 or 0 to set the timeout to infinite.</param>
		/// <param name="userState">A user-defined object that is passed to the method invoked when the asynchronous
		/// operation completes.</param>
		/// <exception cref="ArgumentNullException"><paramref name="irPacket"/> is a null reference (Nothing in Visual Basic). </exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="millisecondsTimeout"/> is out of range (is less than -1).</exception>
#region SendIRAsync method with IRPacket parameter
		public void SendIRAsync( IRPacket irPacket, int millisecondsTimeout, object userState )
		{
			// Runs SendIR on a delegate thread; the result and any exception are delivered by
			// EndSendIR through SendIRCompleted.
			SendIRPacketInvoker invoker = new NorsaVio.SendIRPacketInvoker( SendIR );
			AsyncCallback callback = new AsyncCallback( EndSendIR );
			invoker.BeginInvoke( irPacket, millisecondsTimeout, callback, userState );
		}
#endregion

		/// <summary>
		/// Sends the specified IR pronto hex string asynchronously.
		/// </summary>
		/// <param name="prontoCode">Pronto hex code IR command string.</param>
		/// <param name="repeat">Number of times to repeat</param>
		/// <param name="millisecondsTimeout">The number of milliseconds to wait before the request times out. Use -1 or 0 to set the timeout to infinite.</param>
		/// <param name="userState">A user-defined object that is passed to the method invoked when the asynchronous
		/// operation completes.</param>
		/// <remarks>If repeat is 0, the IR Connector will repeatedly send the IR Command until the "stopir" command is issued.</remarks>
		/// <seealso cref="IRConnector.StopIR"/>
		/// <exception cref="ArgumentNullException"><paramref name="prontoCode"/> is a null reference (Nothing in Visual Basic). </exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="millisecondsTimeout"/> is out of range (is less than -1).</exception>
#region SendIRAsync method with pronto code parameter
		public void SendIRAsync( string prontoCode, int repeat, int millisecondsTimeout, object userState )
		{
			SendIRInvoker invoker = new NorsaVio.SendIRInvoker( SendIR );
			AsyncCallback callback = new AsyncCallback( EndSendIR );
			invoker.BeginInvoke( prontoCode, repeat, millisecondsTimeout, callback, userState );
		}
#endregion

		/// <summary>
		/// Sends the specified iR packet.
		/// </summary>
		/// <param name="irPacket">The IR Packet to send.</param>
		/// <param name="millisecondsTimeout">The number of milliseconds to wait before the request times out. Use -1 or 0 to set the timeout to infinite.</param>
		/// <exception cref="ArgumentNullException"><paramref name="irPacket"/> is a null reference (Nothing in Visual Basic). </exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="millisecondsTimeout"/> is out of range (is less than -1).</exception>
		/// <exception cref="WebException">A timeout occurred while processing the request.</exception>
#region SendIR method with IRPacket parameter
		public void SendIR( IRPacket irPacket, int millisecondsTimeout )
		{
			if( this.Module.GC100Client != null )
			{
				SendIRCommand Command = new SendIRCommand(this.Module.GC100Client);
				Command.Timeout = millisecondsTimeout;
				// A new command ID is taken from the shared counter for each send.
				Command.SendIRPacket( this.Address, GetID(), irPacket );
			}
		}
#endregion

		/// <summary>
		/// Sends the specified iR packet.
		/// </summary>
		/// <param name="irPacket">The IR Packet to send.</param>
		/// <exception cref="ArgumentNullException"><paramref name="irPacket"/> is a null reference (Nothing in Visual Basic). </exception>
		/// <exception cref="WebException">A timeout occurred while processing the request.</exception>
#region SendIR method with IRPacket parameter
		public void SendIR( IRPacket irPacket )
		{
			this.SendIR(irPacket, GC100.Timeout);
		}
#endregion

		/// <summary>
		/// Sends the specified IR pronto hex string.
		/// </summary>
		/// <param name="prontoCode">Pronto hex code IR command string.</param>
		/// <param name="repeat">Number of times to repeat</param>
		/// <param name="millisecondsTimeout">The number of milliseconds to wait before the request times out. Use -1 or 0 to set the timeout to infinite.</param>
		/// <remarks>If repeat is 0, the IR Connector will repeatedly send the IR Command until the "stopir" command is issued.</remarks>
		/// <seealso cref="IRConnector.StopIR"/>
		/// <exception cref="ArgumentNullException"><paramref name="prontoCode"/> is a null reference (Nothing in Visual Basic). </exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="millisecondsTimeout"/> is out of range (is less than -1).</exception>
		/// <exception cref="WebException">A timeout occurred while processing the request.</exception>
#region SendIR Method
		public void SendIR( string prontoCode, int repeat, int millisecondsTimeout )
		{
			if( this.Module.GC100Client != null )
			{
				SendIRCommand Command = new SendIRCommand(this.Module.GC100Client);
				Command.Timeout = millisecondsTimeout;
				Command.Send( this.Address, prontoCode, repeat, GetID() );
			}
		}
#endregion

		/// <summary>
		/// Sends the specified IR pronto hex string the specified number of times.
		/// </summary>
		/// <param name="prontoCode">Pronto hex code IR command string.</param>
		/// <param name="repeat">Number of times to repeat</param>
		/// <remarks>If repeat is 0, the IR Connector will repeatedly send the IR Command until the "stopir" command is issued.</remarks>
		/// <seealso cref="IRConnector.StopIR"/>
		/// <exception cref="ArgumentNullException"><paramref name="prontoCode"/> is a null reference (Nothing in Visual Basic). </exception>
		/// <exception cref="WebException">A timeout occurred while processing the request.</exception>
#region SendIR method with Repeat parameter
		public void SendIR( string prontoCode, int repeat )
		{
			this.SendIR( prontoCode, repeat, GC100.Timeout);
		}
#endregion

		/// <summary>
		/// Sends the specified IR pronto hex string for a single occurrence.
		/// </summary>
		/// <param name="prontoCode">Pronto hex code IR command string.</param>
		/// <exception cref="ArgumentNullException"><paramref name="prontoCode"/> is a null reference (Nothing in Visual Basic). </exception>
		/// <exception cref="WebException">A timeout occurred while processing the request.</exception>
#region SendIR Method
		public void SendIR( string prontoCode )
		{
			// Sends once with the default GC100 timeout.
			this.SendIR( prontoCode, 1, GC100.Timeout);
		}
#endregion

		/// <summary>
		/// Stops all IR requests.
		/// </summary>
#region StopIR Method
		public void StopIR() 
		{
			if( this.Module.GC100Client != null )
			{
				StopIRCommand Command = new StopIRCommand(this.Module.GC100Client);
				Command.StopIR( this.Address );
			}
		}
#endregion

		/// <summary>
		/// Returns the string that would be sent to the GC-100 to send the specified iR packet.
		/// </summary>
		/// <param name="irPacket">The IR Packet to send.</param>
		/// <param name="millisecondsTimeout">The number of milliseconds to wait before the request times out. Use -1 or 0 to set the timeout to infinite.</param>
		/// <returns>A string similar to the one that would be sent to the GC-100 when using the iR packet versions of the SendIR methods with the specified iR packet.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="irPacket"/> is a null reference (Nothing in Visual Basic). </exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="millisecondsTimeout"/> is out of range (is less than -1).</exception>
#region GetSendIRCommand method with IRPacket parameter
		public string GetSendIRCommand( IRPacket irPacket, int millisecondsTimeout )
		{
			// Builds the command text only; it still consumes an ID from the shared counter.
			SendIRCommand command = new SendIRCommand( this.Module.GC100Client );
			command.Timeout = millisecondsTimeout;
			return command.GetSendIRCommand( this.Address, GetID(), irPacket );
		}
#endregion

		/// <summary>
		/// Returns the string that would be sent to the GC-100 to send the specified iR packet.
		/// </summary>
		/// <param name="irPacket">The IR Packet to send.</param>
		/// <returns>A string similar to the one that would be sent to the GC-100 when using the iR packet versions of the SendIR methods with the specified iR packet.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="irPacket"/> is a null reference (Nothing in Visual Basic). </exception>
#region GetSendIRCommand method with IRPacket parameter
		public string GetSendIRCommand( IRPacket irPacket )
		{
			return this.GetSendIRCommand( irPacket, GC100.Timeout );
		}
#endregion

		/// <summary>
		/// Returns the string that would be sent to sent the specified IR pronto hex string.
		/// </summary>
		/// <param name="prontoCode">Pronto hex code IR command string.</param>
		/// <param name="repeat">Number of times to repeat.</param>
		/// <param name="millisecondsTimeout">The number of milliseconds to wait before the request times out. Use -1 or 0 to set the timeout to infinite.</param>
		/// <returns>A string similar to the one that would be sent to the GC-100 when using the pronto hex versions of the SendIR methods with the specified pronto hex string.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="prontoCode"/> is a null reference (Nothing in Visual Basic). </exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="millisecondsTimeout"/> is out of range (is less than -1).</exception>
#region GetSendIRCommand method with Pronto code parameter
		public string GetSendIRCommand( string prontoCode, int repeat, int millisecondsTimeout )
		{
			SendIRCommand command = new SendIRCommand( this.Module.GC100Client );
			command.Timeout = millisecondsTimeout;
			return command.GetSendIRCommand( this.Address, prontoCode, repeat, GetID() );
		}
#endregion

		/// <summary>
		/// Returns the string that would be sent to sent the specified IR pronto hex string the specified number of times.
		/// </summary>
		/// <param name="prontoCode">Pronto hex code IR command string.</param>
		/// <param name="repeat">Number of times to repeat.</param>
		/// <returns>A string similar to the one that would be sent to the GC-100 when using the pronto hex versions of the SendIR methods with the specified pronto hex string.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="prontoCode"/> is a null reference (Nothing in Visual Basic). </exception>
#region GetSendIRCommand method with Pronto code Repeat parameter
		public string GetSendIRCommand( string prontoCode, int repeat )
		{
			return this.GetSendIRCommand( prontoCode, repeat, GC100.Timeout );
		}
#endregion

		/// <summary>
		/// Returns the string that would be sent to sent the specified IR pronto hex string for a single occurrence.
		/// </summary>
		/// <param name="prontoCode">Pronto hex code IR command string.</param>
		/// <returns>A string similar to the one that would be sent to the GC-100 when using the pronto hex versions of the SendIR methods with the specified pronto hex string.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="prontoCode"/> is a null reference (Nothing in Visual Basic). </exception>
#region GetSendIRCommand method with Pronto code parameter
		public string GetSendIRCommand( string prontoCode )
		{
			return this.GetSendIRCommand( prontoCode, 1, GC100.Timeout );
		}
#endregion

		/// <summary>
		/// Converts a GC-100 sendir format IRP string into a Pronto string
		/// </summary>
		/// <param name="input">The GC-100 sendir format IRP string</param>
		/// <returns>The converted Pronto hex IRP string</returns>
#region ConvertGCToPronto method
		public string ConvertGCToPronto(string input)
		{
			string[] array;
			string out_str="0000 ";
			int freq, freqTmp, val, kk;
			string freqstr="";
			string valstr="";
			string lenstr="0000";
			string s1=input;
			char[] delimiterChars={','};
			// Splits into at most 1024 fields; anything beyond that stays inside the last field.
			array=s1.Split(delimiterChars, 1024);
			// Split already ran above, so a null input throws NullReferenceException there before
			// this check.
			if (input.Equals("")) {
				throw new GC100Exception("Invalid GC-100 sendir command");
			}
			// Index 3 holds the frequency and transition pairs start at index 6, so at least six
			// fields are required.
			if (array.Length < 6) {
				throw new GC100Exception("Invalid GC-100 sendir command");
			}
			if (array[3].Equals("")) {
				throw new GC100Exception("Error parsing input string");
			}
			freqTmp=int.Parse(array[3]);
			if (freqTmp==0) {
				throw new GC100Exception("Error parsing input string");
			}
			// Integer division on both steps; for example, 38000 gives 41450/380 = 109, written as
			// "006D". A frequency below 100 makes freqTmp/100 zero and throws
			// DivideByZeroException.
			freq = 41450/(freqTmp/100);
			freqstr = freq.ToString("X04");
			// Pair count is the number of fields after the header divided by two; an odd leftover
			// field is dropped from the count but still written out.
			val = (array.Length-6)/2;
			valstr = val.ToString("X04");
			out_str=out_str+freqstr+" "+lenstr+" "+valstr;
			for (kk=6;kk<array.Length;kk++) {
				if (array[kk].CompareTo("") == 0)
				{
					throw new GC100Exception ("Error parsing input string");
				}
				// int.Parse throws FormatException for non-numeric fields; values above FFFF need
				// more than four hex digits.
				val = int.Parse(array[kk]);
				valstr = val.ToString("X04");
				out_str=out_str+" "+valstr;
			}
			return out_str;
		}
#endregion

		#endregion //public methods
		#region internal methods

		// digStateCmd
		internal InputState GetIntitialState()
		{
			GetInitialStateCommand comm = new GetInitialStateCommand( this.Module.GC100Client );
			return comm.GetInitialState( this.Address );
		}

		internal override string GetInfo()
		{
			return string.Format("{0}; Connector Type: {1}; Status: {2}", this.FriendlyName, this.ConnectorType, (this.State == true ? "On" : "Off"));
		}

		internal override void GetXMLInfo(XmlTextWriter writer)
		{
			writer.WriteStartElement("IRConnector");
			writer.WriteElementString("Address", this.Address.ToString());
			writer.WriteElementString("FriendlyName", this.FriendlyName);
			writer.WriteElementString("Description", this.Description);
			writer.WriteElementString("ConnectorType", this.ConnectorType.ToString());
			writer.WriteElementString("State", (this.State == true ? "On" : "Off"));
			writer.WriteEndElement();
		}

		private ushort GetID()
		{
			// Counts 1 to 65535, then returns 0 once and starts again, so IDs repeat after
			// wrap-around.
			if (id < ushort.MaxValue)
			{
				id++;
				return id;
			}
			else 
			{
				int next = 0;
				id = (ushort)next;
				return (ushort)next;
			}
		}
		
#region SendIR Delegate
		/// <summary>
		/// Runs on the async worker thread. Exceptions from EndInvoke are passed to SendIRCompleted
		/// instead of being thrown; cancelled is always false.
		/// </summary>
		private void EndSendIR( IAsyncResult result)
		{
			System.Runtime.Remoting.Messaging.AsyncResult r = (System.Runtime.Remoting.Messaging.AsyncResult)result;
			try 
			{
				if (r.AsyncDelegate is SendIRPacketInvoker) 
				{
					SendIRPacketInvoker invoker = (SendIRPacketInvoker) r.AsyncDelegate;
					if(!r.EndInvokeCalled)
					{
						invoker.EndInvoke( result );
					}
				}
				else if (r.AsyncDelegate is SendIRInvoker)  
				{
					SendIRInvoker invoker = (SendIRInvoker) r.AsyncDelegate;
					if(!r.EndInvokeCalled)
					{
						invoker.EndInvoke( result );
					}
				}
				if (SendIRCompletedEvent != null)
				{
					SendIRCompletedEvent(this, new System.ComponentModel.AsyncCompletedEventArgs(null, false, r.AsyncState));
				}
			}
			catch( Exception ex ) 
			{
				if (SendIRCompletedEvent != null)
				{
					SendIRCompletedEvent(this, new System.ComponentModel.AsyncCompletedEventArgs(ex, false, r.AsyncState));
				}
			}
		}
#endregion
		#endregion //internal methods

		#endregion
	} // IRConnector
}

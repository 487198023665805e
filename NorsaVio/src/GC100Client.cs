/*
 * Owns one TCP connection to a device and routes traffic in both directions. Send handles one
 * command at a time under syncRoot: a command with Wait set is stored in command and the caller
 * blocks on receiveDone, while other commands are written synchronously. A single receive loop,
 * started by OnEndConnect and re-armed by OnEndReceive, passes each chunk to ProcessResponse. That
 * method either completes the pending command by filling its parser and signalling receiveDone, or
 * hands the text to ParseResponse to raise events. Socket errors close the connection and start an
 * asynchronous reconnect.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Diagnostics;

namespace NorsaVio
{

	internal class GC100Client : IDisposable
	{
		//Events
		#region Events
		private GC100Handler deadHandler;
		private GC100Handler initHandler;

		private StateChangeHandler inputChangeHandler;
		private StateChangeHandler relayChangeHandler;

		private SerialOverflowHandler   serialOverflowHandler;
		private RawHandler     rawHandler;
		private RawHandler     sendHandler;

		private UnknownCommandHandler   unknownCmdHandler;

		private CommandTimeoutHandler   commandTimeoutHandler;
		internal event GC100Handler DeviceChange
		{
			// Synchronized accessors lock the instance during add and remove; raising an event
			// reads the field without that lock.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{ 
				initHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{ 
				initHandler -= value; 
			}
		}
	
		internal event GC100Handler Disconnected
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{ 
				deadHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{ 
				deadHandler -= value; 
			}
		}

		internal event StateChangeHandler InputChange
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{ 
				inputChangeHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{ 
				inputChangeHandler -= value; 
			}
		}

		internal event StateChangeHandler RelayChange
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{ 
				relayChangeHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{ 
				relayChangeHandler -= value; 
			}
		}
	
		internal event RawHandler RawReceive
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{ 
				rawHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{ 
				rawHandler -= value; 
			}
		}

		internal event RawHandler RawSend
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{ 
				sendHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{ 
				sendHandler -= value; 
			}
		}

		internal event UnknownCommandHandler UnknownCommand
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{ 
				unknownCmdHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{ 
				unknownCmdHandler -= value; 
			}
		}
	
		internal event SerialOverflowHandler SerialOverflow
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{ 
				serialOverflowHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{ 
				serialOverflowHandler -= value; 
			}
		}

		internal event CommandTimeoutHandler CommandTimeout
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{ 
				commandTimeoutHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{ 
				commandTimeoutHandler -= value; 
			}
		}
		#endregion
	    //private member defintions
		#region Private Members
		protected AutoResetEvent receiveDone = new AutoResetEvent(false);

		/// <summary>
		/// Holds the last command sent with Wait set and keeps it after completion; its Completed
		/// flag tells ProcessResponse whether a reply is still owed.
		/// </summary>
		internal Command command;

		protected Socket socket;
		protected IPEndPoint endPoint;
		
		/// <summary>
		/// A single 1024-byte buffer is reused by every BeginReceive, so OnEndReceive copies each
		/// chunk out before re-arming.
		/// </summary>
		protected byte[] buffer = new byte[1024];
		protected bool connected = false;

		/// <summary>
		/// Held for the whole of Send, including the wait for a reply, so at most one command is in
		/// flight per client.
		/// </summary>
		protected object syncRoot = new Object();
	
		/// <summary>
		/// Wait handle of the pending connect; CancelConnect sets it to release the wait in Connect
		/// early.
		/// </summary>
		private WaitHandle cancelConnectHandle;

		#endregion

		//internal constructor
		#region Constructors
		internal GC100Client(IPEndPoint endPoint)
		{
			this.endPoint = endPoint;
		}
		#endregion
		//protected interface
		#region Protected Interface

		protected internal IPEndPoint IPEndPoint
		{
			get { return endPoint; }
		}

		protected byte[] Buffer
		{
			get { return buffer; }
		}

		protected internal bool Connected
		{
			get { return connected; }
		}

		protected internal virtual void CancelConnect()
		{
			// Signals only while a connect is pending; Connect then finds the socket unconnected,
			// closes it and throws GC100Exception.
			if ((socket != null) && 
				(!(socket.Connected)) && 
				(cancelConnectHandle != null))
				(cancelConnectHandle as ManualResetEvent).Set();
		}

		//synchronous connect
		protected internal virtual void Connect(int millisecondsTimeout)
		{
			// Creates a new socket on each call. The caller blocks up to millisecondsTimeout, and
			// OnEndConnect still runs on completion to start the receive loop.
			socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			AsyncCallback endConnect = new AsyncCallback(OnEndConnect);
	
			IAsyncResult connResult = socket.BeginConnect(endPoint, endConnect, null);
			cancelConnectHandle  = connResult.AsyncWaitHandle;
			
			// The wait's return value is ignored; success is judged by socket.Connected
			// afterwards.
			connResult.AsyncWaitHandle.WaitOne(millisecondsTimeout, true);
				
			if (!(socket.Connected))
			{
				socket.Close();
				throw new GC100Exception(string.Format("Unable to connect on {0}:{1}.\r\nThe operation timed out, or was cancelled.", endPoint.Address, endPoint.Port)); 
			}
		}

		//asynchronous connect
		protected virtual void BeginConnect(int millisecondsTimeout)
		{
			// Used for reconnects: a failure surfaces in OnEndConnect, which raises Disconnected
			// instead of throwing to any caller.
			socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			AsyncCallback endConnect = new AsyncCallback(OnEndConnect);
			socket.BeginConnect(endPoint, endConnect, null);
		}

		//sends a command
		protected internal virtual void Send(Command command)
		{
			// With no socket, nothing is sent and nothing is thrown, so blocking callers go on to
			// read their parser unchanged.
			if (socket != null)
			{				
				lock (syncRoot)
				{

					try
					{
						if (command.Wait == true)
						{
							// Registered before sending, so a reply that arrives during BeginSend
							// is matched to this command.
							this.command = command;						

							byte[] buffer = command.Bytes;

							// Reset before BeginSend, so a quick reply is not cleared.
							receiveDone.Reset();

							// The command text rides along as AsyncState so that OnEndSend can
							// report it to RawSend handlers.
							socket.BeginSend(buffer, 0, buffer.Length, SocketFlags.None,
								new   AsyncCallback(OnEndSend), command.ToString());

							// Blocks for command.Timeout milliseconds; a timeout event is raised
							// whether or not the exception follows.
							if (!(receiveDone.WaitOne(command.Timeout, false)))
							{																																
								RaiseTimeoutEvent(command);

								if (command.ThrowTimeoutException)
									throw new GC100Exception(string.Format("The {0} command timed out", command.Request));							
							}
						}
						else
						{
							// No reply is awaited here; any reply still reaches ParseResponse and
							// the RawReceive handlers.
							socket.Send(command.Bytes);

							//raise outgoing raw data handler
							if (sendHandler != null)
								sendHandler(this, new RawEventArgs(command.ToString(), this.IPEndPoint.Address));
						}
					}
					catch (GC100Exception e)
					{
						// Lets the timeout exception reach the caller instead of being handled as
						// a socket failure below.
						throw e;
					}
					catch
					{
						// Any other failure signals receiveDone, reports a timeout, drops the
						// socket and begins an asynchronous reconnect; the caller sees no
						// exception.
						receiveDone.Set();

						RaiseTimeoutEvent(command);

						Disconnect();
						//attempt to reconnect
						try { BeginConnect(GC100.Timeout); }
						catch(Exception e2) {Trace.WriteLine(e2.ToString()); }
					}
				}
			}
		}

		/// <summary>
		/// BeginInvoke is called per target because asynchronous invocation needs single-target
		/// delegates; the handlers run on pool threads, so Send, still holding syncRoot, does not
		/// wait for them.
		/// </summary>
		private void RaiseTimeoutEvent(Command command)
		{
			if (commandTimeoutHandler != null)
			{
				CommandTimeoutEventArgs e = new CommandTimeoutEventArgs(command.Request, this.IPEndPoint.Address);
				//raise command timeout event
				Delegate[] t = commandTimeoutHandler.GetInvocationList();
				foreach (CommandTimeoutHandler target in t)
				{				
					target.BeginInvoke(this, e, new AsyncCallback(this.OnEndCommandTimeout), null);
				}
			}
		}

		/// <summary>
		/// Closes and clears the socket, and clears connected even if Close throws; that stops
		/// OnEndReceive from starting a second reconnect.
		/// </summary>
		protected void Disconnect()
		{
			try
			{
				if (socket != null)
				{
					socket.Close();
					socket = null;
				}

			}
			catch(Exception e) {Trace.WriteLine(e.ToString()); }
			finally
			{ 
				connected = false;
			}
		}

		protected virtual void ProcessResponse(byte[] destinationBytes)
		{
			// Each receive chunk is decoded as ASCII and matched as a whole, so a reply split
			// across two receives is handled as two texts, and two replies in one chunk as one.
			string responseText = System.Text.Encoding.ASCII.GetString(destinationBytes);

			try
			{
				//raise general raw data handler; don't wait for return
				if (rawHandler != null)
				{
					RawEventArgs e = new RawEventArgs(responseText, this.IPEndPoint.Address);
					// Raw handlers are started one by one asynchronously, so a slow handler does
					// not hold up the receive loop.
					Delegate[] t = rawHandler.GetInvocationList();
					foreach (RawHandler target in t)
					{				
						target.BeginInvoke(this, e, new AsyncCallback(this.OnEndRawReceive), null);
					}
				}

				//return command (if any is pending)
				if ((command != null) && !(command.Completed))
				{
					//handle raw responses
					if(command.Request == Request.raw)
					{
						// A raw command takes the first chunk that arrives, whatever its content.
						command.Parser.ResponseText = responseText;
						command.Completed = true;
						receiveDone.Set();						
					}
						//are we expecting the response?
					else if (responseText.IndexOf(command.ExcpectedResponse) > -1)
					{
						// The expected text may appear anywhere in the chunk; a matched reply is
						// not passed to ParseResponse, so it raises none of the typed events.
						command.Parser.ResponseText = responseText;
						command.Completed = true;
						receiveDone.Set();
					}
					else //parse and raise event for handler that doesn't wait
					{
						// A reply that does not match still raises events, and the pending command
						// keeps waiting.
						ParseResponse(responseText);
					}

				}	
				else  //parse response and raise event for handler that doesn't wait
				{
					ParseResponse(responseText);
				}

			}
			catch(Exception e) {Trace.WriteLine(e.ToString()); }
		}

		protected virtual void ParseResponse(string responseText)
		{
			//determine the type of response
			if (responseText.StartsWith(Response.unknowncommand.ToString()))
			{
				// Releases a waiting Send without marking its command Completed or filling its
				// parser, so the caller returns early with no timeout raised.
				receiveDone.Set();

				//raise unknowncommand event
				if (unknownCmdHandler != null)
				{
					UnknownCommandParser parser = new UnknownCommandParser(responseText);
					
					try 
					{
						int errorCode;
						string commandName;
						
						//read error properties from the parser							
						parser.GetError(out errorCode, out commandName);
					
						UnknownCommandEventArgs e = 
							new UnknownCommandEventArgs(errorCode, commandName, this.IPEndPoint.Address);

						//raises event
						unknownCmdHandler(this, e);
					}
					catch(Exception e) {Trace.WriteLine(e.ToString()); }
				}
			}
			else if (responseText.StartsWith(Response.devicechange.ToString()))
			{
				//raise device change event
				if (initHandler != null)								
					initHandler(this, new GC100EventArgs(this.IPEndPoint.Address)); 						
			}
			else if (responseText.StartsWith(Response.statechange.ToString()))
			{
				//raise state change event
				if (inputChangeHandler != null)
				{
					// statechange is tested before state because every statechange reply also
					// starts with "state"; swapping the branches would route input changes to
					// RelayChange.
					StateChangeParser parser = new StateChangeParser(responseText);

					try
					{
						Address address;
						bool activated;
						parser.GetState(out address, out activated);
						StateChangeEventArgs e = new StateChangeEventArgs(address, activated, this.IPEndPoint.Address);
						//raises event
						inputChangeHandler(this, e);
					}
					catch(Exception e) {Trace.WriteLine(e.ToString()); }
				}
			}
			else if (responseText.StartsWith(Response.state.ToString()))
			{
				//raise state change event
				if (relayChangeHandler != null)
				{
					// Any state reply not claimed by a waiting command lands here and raises
					// RelayChange.
					StateChangeParser parser = new StateChangeParser(responseText);

					try
					{
						Address address;
						bool activated;
						parser.GetState(out address, out activated);
						StateChangeEventArgs e = new StateChangeEventArgs(address, activated, this.IPEndPoint.Address);
						//raises event
						relayChangeHandler(this, e);
					}
					catch(Exception e) {Trace.WriteLine(e.ToString()); }
				}
			}
			else if (responseText.StartsWith(Response.serialoverflow.ToString()))
			{
				//raise serial overflow event
				if (serialOverflowHandler != null)
				{
					// This is the last prefix tested; replies with any other prefix raise no typed
					// event and reach only RawReceive handlers.
					SerialOverflowParser parser = new SerialOverflowParser(responseText);

					try
					{
						int moduleAddress = parser.GetModuleAddress();
						SerialOverflowEventArgs e = new SerialOverflowEventArgs(moduleAddress, this.IPEndPoint.Address);
						//raises event
						serialOverflowHandler(this, e);
					}
					catch(Exception e) {Trace.WriteLine(e.ToString()); }
				}
			}
		}
		
		/// <summary>
		/// Runs on completion of both Connect and BeginConnect; a failed connect ends here with a
		/// Disconnected event rather than an exception.
		/// </summary>
		protected internal virtual void OnEndConnect(IAsyncResult result)
		{
			try
			{
				if (socket != null)
				{
					// EndConnect throws on a failed connect, which skips starting the receive and
					// goes to the catch.
					socket.EndConnect(result);
									
					// Set before the first receive is started, so OnEndReceive takes data that
					// arrives at once instead of dropping it.
					connected = true;

					//begin reading any returning data					
					AsyncCallback endRecieve = new AsyncCallback(OnEndReceive);

					//process incoming response
					socket.BeginReceive(Buffer, 0, Buffer.Length, SocketFlags.None, endRecieve, null);
				}
			}
			catch(Exception e) 
			{
				Trace.WriteLine(e.ToString());

				//raise disconnected event
				if (deadHandler != null)
					deadHandler(this, new GC100EventArgs(this.IPEndPoint.Address));
			}
		}

		protected internal virtual void OnEndReceive(IAsyncResult result)
		{
			// Stays 0 when the socket is gone, when the client is marked disconnected, when
			// EndReceive throws, or when the peer has closed the connection.
			int   bytesRead   = 0;
						
			try 
			{
				if ((socket != null) && (this.Connected))
				{				
					//asynchronous packet received
					bytesRead = socket.EndReceive(result);
				}
			}
			catch(Exception e) {Trace.WriteLine(e.ToString()); }
			finally  //when an exception occurs, we need to start another asynch receive,or the update thread won't exit
			{
				if (bytesRead > 0)
				{
					// Copied out because the next receive overwrites Buffer.
					byte[] destinationBytes = new byte[bytesRead];

					System.Buffer.BlockCopy(Buffer, 0, destinationBytes, 0, bytesRead);

					ProcessResponse(destinationBytes);

					//begin receiving again. 
					AsyncCallback endRecieve = new AsyncCallback(OnEndReceive);
					// Re-armed after processing, so responses are handled strictly one at a time
					// on this callback. A disconnect while processing has closed the socket.
					try { socket.BeginReceive(Buffer, 0, Buffer.Length, SocketFlags.None, endRecieve, null); }
					catch(Exception e2) {Trace.WriteLine(e2.ToString()); }
				}
				else if (connected)
				{
					// Reached on an empty read while still marked connected; if Disconnect already
					// ran elsewhere, connected is false and the loop simply ends.
					Disconnect();

					//attempt to reconnect
					try { BeginConnect(GC100.Timeout); }
					catch(Exception e2) {Trace.WriteLine(e2.ToString()); }
				}
			}
		}

		/// <summary>
		/// A failed asynchronous write ends here and triggers the same disconnect and reconnect as
		/// the catch in Send.
		/// </summary>
		protected virtual void OnEndSend(IAsyncResult result)
		{		
			try
			{
				//complete the asynch send operation
				socket.EndSend(result);

				//raise outgoing raw data handler
				if (sendHandler != null)
					sendHandler(this, new RawEventArgs((string)result.AsyncState, this.IPEndPoint.Address));
				
			}
			catch(Exception e) 
			{
				Trace.WriteLine(e.ToString());
				
				Disconnect();
				
				//attempt to reconnect
				try { BeginConnect(GC100.Timeout); }
				catch(Exception e2) {Trace.WriteLine(e2.ToString()); }
			}
		}

		private void OnEndCommandTimeout(IAsyncResult result)
		{
			// AsyncResult recovers the delegate that BeginInvoke ran, so EndInvoke can be called
			// on it and any exception from the handler is traced.
			AsyncResult asyncResult = (AsyncResult) result;
			
			CommandTimeoutHandler handler = (CommandTimeoutHandler) asyncResult.AsyncDelegate;
			
			// Call EndInvoke if the method has not yet been called.
			if (asyncResult.EndInvokeCalled == false)
			{
				try
				{
					handler.EndInvoke(result);
				}
				catch(Exception e) {Trace.WriteLine(e.ToString()); }
			}
		}

		/// <summary>
		/// Completes asynchronous RawReceive handlers the same way OnEndCommandTimeout completes
		/// timeout handlers.
		/// </summary>
		private void OnEndRawReceive(IAsyncResult result)
		{
			AsyncResult asyncResult = (AsyncResult) result;
			
			RawHandler handler = (RawHandler) asyncResult.AsyncDelegate;
			
			// Call EndInvoke if the method has not yet been called.
			if (asyncResult.EndInvokeCalled == false)
			{
				try
				{
					handler.EndInvoke(result);
				}
				catch(Exception e) {Trace.WriteLine(e.ToString()); }
			}
		}
		#endregion
		//public interface
		#region Public Methods
		public void Dispose()
		{
			// Follows the same steps as Disconnect but starts no reconnect; a receive still
			// pending then finds no socket and, with connected false, ends the loop.
			try
			{
				if (socket != null)
				{
					socket.Close();
					socket = null;
				}

			}
			catch(Exception e) {Trace.WriteLine(e.ToString()); }
			finally
			{ 
				connected = false;
			}
		}
		#endregion
	}
}

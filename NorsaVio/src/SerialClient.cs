using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace NorsaVio
{
	/// <summary>
	/// Wraps network communications with a GC-100 serial module.
	/// </summary>
	internal sealed class SerialClient : GC100Client
	{
		/// <summary>
		/// Serial data not claimed by a waiting command is delivered through this event.
		/// </summary>
		private SerialHandler payloadEvent;
		
		/// <summary>
		/// Serial replies are raw bytes, so any data completes a waiting command with no
		/// expected-response match.
		/// </summary>
		protected override void ProcessResponse(byte[] destinationBytes)
		{
			//if the command is waiting for a response, return
			if ((command != null) && (command.Wait) && !(command.Completed))
			{
				((SerialParser)command.Parser).Bytes = destinationBytes;

				command.Completed = true;
				
				receiveDone.Set();
			}
			else //payload waiting to be processed, raise event
			{
				if (payloadEvent != null)
				{
					SerialEventArgs e = new SerialEventArgs(destinationBytes, this.IPEndPoint.Address);
					payloadEvent(this, e);
				}
			}
		}

		//events
		#region Events
		internal event SerialHandler SerialReceive
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{ 
				payloadEvent += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{ 
				payloadEvent -= value; 
			}
		}
		#endregion

		#region Constructors
		internal SerialClient(IPEndPoint endPoint) : base(endPoint)
		{
		}
		#endregion
		
		#region Protected virtual methods
		/// <summary>
		///  Sends a command to the serial port and waits for a response.
		/// </summary>
		/// <param name="command">The serial command to send.</param>
		protected internal override void Send(Command command)
		{
			if (socket != null)
			{		
				lock (syncRoot)
				{
					try
					{
						SendSerialCommand sendSerialCommand = (SendSerialCommand)command;
						AsyncCallback endSend = new AsyncCallback(OnEndSend);

						// Optional pause before each send, so the device gets a gap between
						// consecutive serial commands.
						if (sendSerialCommand.EnableIntraCommandDelay)
							Thread.Sleep(sendSerialCommand.IntraCommandDelay);

						if (command.Wait)
						{
							this.command = command;	
						
							socket.BeginSend(command.Bytes, 0, command.Bytes.Length, SocketFlags.None, endSend, null);

							receiveDone.Reset();
						
							//complete command on timeout
							if (!(receiveDone.WaitOne(command.Timeout, true)))
								command.Completed = true;																
						}
						else
						{					
							socket.BeginSend(command.Bytes, 0, command.Bytes.Length, SocketFlags.None, endSend, null);
						}
					}
					catch(Exception e) 
					{
						// Any failure releases waiters and reconnects in the background; no
						// exception reaches the caller.
						receiveDone.Set();
						
						Trace.WriteLine(e.ToString()); 
						
						Disconnect();
						
						//attempt to reconnect
						try { BeginConnect(GC100.Timeout); }
						catch { Trace.WriteLine(e.ToString()); }

					}
				}
			}
		}
		#endregion
	}
}

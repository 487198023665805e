using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Collections;

namespace Chipmunk.Plugins.Remoting.Framework
{
	//=========================================================================

	//=========================================================================
	#region Listener class
	/// <summary>
	/// Listener - create instance to host a chipmunk conversation
	/// </summary>
	public class RemoteListener : RemoteClient
	{
		/// <summary>
		/// Establish a chipmunk remoting conversation listener
		/// </summary>
		/// <param name="conversationName">Name of conversation - should be unique</param>
		/// <param name="clientPort">UDP port the clients listen on</param>
		/// <param name="listenerPort">UDP port that will be used to listen for messages</param>
		public RemoteListener(string conversationName, int clientPort, int listenerPort) : 
			base(conversationName, clientPort, listenerPort, ChipmunkRemoteMode.Listener)
		{} //Constructor (CN,LP)


		#region Instance variables
		// instance variables
		private Thread	distributeThread;

		private IntPtr	distQEventHandle = IntPtr.Zero;
		private Queue	distQueue;
		private ArrayList	_clientList;
		private const Int32 distQWaitTimeOut = Win32.INFINITE;
		// Stands for the listener itself in the member list and the queue; no member can have
		// this address, so a remote on this machine (127.0.0.1) is a member like any other.
		private static readonly IPAddress Self = IPAddress.IPv6Loopback;

		/// <summary>
		/// Maximum number of times to send a system message.
		/// If 0 is set, the system message will not be sent.
		/// </summary>
		protected const int _systemMessageTries = 3;       // # of times to send a sys message
		/// <summary>
		/// Milliseconds the system will pause between tries to
		/// send a system message.
		/// </summary>
		protected const int _systemMessageDelayMilliSeconds = 100;  // # of millisecond to delay between each send
		#endregion Instance Variables

		#region Helper Methods - RemoteClient overrides
		/// <summary>
		/// Override of get receive port. The RemoteListener class
		/// receives on the Listener port.
		/// </summary>
		/// <returns>The receive port</returns>
		protected override int GetReceivePort()
		{
			return ListenerPort;
		} //GetReceivePort
		#endregion Helpers

		#region Start/Stop methods - overrides of base class methods
		/// <summary>
		/// Start the Chipmunk Remote Listener - begins listening for invitation messages
		/// so clients can join the conversation
		/// </summary>
		protected override void DoStartDetails()
		{
			try
			{
				//instance variables
				CreateDistQEvent(); // must be created prior to DistributeMessagePump
				distQueue   = new Queue();
				_clientList = new ArrayList();

				AddToClientList(Self);
				//start up the distribute thread
				distributeThread = new Thread(new ThreadStart(DistributeMessagePump));
				distributeThread.Start();

				//thread just started - still settling - sleep a bit so someone sending a transmit
				//immediately after start will see it!
				Thread.Sleep(300);
			}
			catch (Exception e)
			{
				throw new System.ApplicationException("Error starting ChipmunkRemoteListener - Check inner exception for details", e);
			} //try
		} //DoStartDetails
					
		/// <summary>
		/// Stop listener instance - sends out a message and stops the listener on the LocalHost which
		/// will stop the distribute thread and eventually the local listener
		/// </summary>
		protected override void DoStopDetails()
		{
			//signal local listen thread to quit
			try
			{
				SendTerminateMessage();
				Thread.Sleep(200); // give the listening threads a chance to get the terminate
				SetListenFlag(false);
				Win32.SetEvent(distQEventHandle);						//tell the distributeMessage to quit	
				
				//free up state - this way the UI can figure out if we are no longer running
				_clientList.Clear();

				FireOnTerminate(ConversationName);
			} 
			catch (Exception e)
			{
				throw new System.ApplicationException("Error stopping ChipmunkRemoteListener - see inner exception for details", e);
			} //try
		} //DoStopDetails - override

		#endregion StartStop

		#region - public methods
		/// <summary>
		/// Broadcast a message to all members of the converstaion that the
		/// listener is ending
		/// </summary>
		public void SendTerminateMessage()
		{
			byte[] sendMessage = msgMgr.CreateTerminateConversation();
			SendSystemMessage(sendMessage, sendMessage.Length, IPAddress.Any);			//use all here to indicate that we are doing localhost distribution task
		} //SendTerminateMessage

		/// <summary>
		/// Flag to let user know if there are any members to the conversation currently
		/// </summary>
		public override bool IsInConversation
		{
			get {return (_clientList.Count > 0);}
		}

		/// <summary>
		/// Do the message send - override of what is in the base class.
		/// </summary>
		/// <param name="messageBody">Message body to send</param>
		/// <returns>Successful send flag</returns>
		protected override bool DoSend(byte[] messageBody)
		{
			//Listner sends go through the local distribute queue
			EnqueueMessagePackage(messageBody, messageBody.Length, Self, IPAddress.Any);
			return true;
		} //DoSend

		/// <summary>
		/// Send an invitation to all
		/// </summary>
		public void SendInvitation()
		{
			byte[] sendMessage = null;

			sendMessage = msgMgr.CreateInvitation(ListenerPort);
			SendSystemMessage(sendMessage, sendMessage.Length, BroadcastIP);		//send to the broadcast address - doesn't really matter as we are going to everyone...
		} //SendInvitation

		/// <summary>
		/// Send a system message - this differs from regular application defined messages because it
		/// has to overcome the potential of local machine overruns.
		/// </summary>
		/// <param name="messageBody">Message body.</param>
		/// <param name="messageLen">Message Length</param>
		/// <param name="destinationIP">Destination IP Address (broadcast or Any)</param>
		protected void SendSystemMessage(byte[] messageBody, int messageLen, IPAddress destinationIP)
		{
			try
			{
				for (int x=0; x<_systemMessageTries; x++)
				{
					if (x>0) Thread.Sleep(_systemMessageDelayMilliSeconds);
					EnqueueMessagePackage(messageBody, messageLen, Self, destinationIP);
				} //do
			}
			catch (Exception ex)
			{
				Log.LogException(ex);
			}
		} //SendSystemMessage

		/// <summary>
		/// Not valid for Listener - method overide
		/// </summary>
		/// <param name="port"></param>
		public override void SendInviteRequest(int port)
		{
			throw new System.ApplicationException("Not valid for host to request to be invited to conversation");
		} //SendInviteRequest
		#endregion - public methods

		#region Send or Forward or Dispatch..
		/// <summary>
		/// On the host everything goes through me.
		/// </summary>
		/// <param name="opCode"></param>
		/// <param name="ipMessageEP"></param>
		/// <param name="messageData"></param>
		/// <param name="messageLen"></param>
		/// <param name="sequence"></param>
		protected override void ReceiveDispatchMessage(OpCodes opCode, IPEndPoint ipMessageEP, 
			byte[] messageData, int messageLen, int sequence)
		{
			string inviteeConversationName = null;
			switch (opCode)
			{
				case OpCodes.InviteAccept:
					inviteeConversationName = msgMgr.DecodeInvitationAccept(messageData, messageLen);
					
					ProcessInviteAccept(inviteeConversationName, sequence, ipMessageEP.Address);
					break;
				case OpCodes.ConversationBody:
					if (IsInClientList(ipMessageEP.Address))
					{
						SendAck(sequence, ipMessageEP.Address);
						DistributeConversationBody(messageData, messageLen, ipMessageEP.Address);
					}
					break;
				case OpCodes.LeaveConversation:
					SendAck(sequence, ipMessageEP.Address);
					ProcessLeaveConversation(ipMessageEP.Address);
					break;
				case OpCodes.InviteRequest:
					inviteeConversationName = msgMgr.DecodeInvitationRequest(messageData, messageLen);
					ProcessInviteRequest(inviteeConversationName, ipMessageEP.Address);
					break;
				case OpCodes.TerminateConversation:
				default:
					break;
			} //switch
		} //ReceiveDispatchMessage

		/// <summary>
		/// Send an acknowledgement for the specified receiving sequence number
		/// </summary>
		/// <param name="receivedSequence">Sequence number that is being acknowledged</param>
		/// <param name="sourceIP">IP Address that will get the acknowledgement</param>
		protected void SendAck(int receivedSequence, IPAddress sourceIP)
		{
			byte[] sendMessage = null;

			sendMessage = msgMgr.CreateAck(receivedSequence);
			EnqueueMessagePackage(sendMessage, sendMessage.Length, sourceIP, sourceIP);
		} //SendAck

		/// <summary>
		/// Send a negative acknowledgement for the specified sequence number
		/// </summary>
		/// <param name="receivedSequence">Sequence number that is being negatively acknowledged</param>
		/// <param name="sourceIP">IP Address that will get the negative acknowledgement</param>
		protected void SendNack(int receivedSequence, IPAddress sourceIP)
		{
			byte[] sendMessage = null;

			sendMessage = msgMgr.CreateNack(receivedSequence);
			EnqueueMessagePackage(sendMessage, sendMessage.Length, sourceIP, sourceIP);
		} //SendNAK

		/// <summary>
		/// Processing a received invitation accept (invitee response to invitation)
		/// </summary>
		/// <param name="inviteeConversationName">Supplied conversation name (checked against group being run)</param>
		/// <param name="receivedSequence">Sequence number of message received</param>
		/// <param name="inviteeIP">Ip Address to which the invite was sent</param>
		protected void ProcessInviteAccept(string inviteeConversationName, int receivedSequence, IPAddress inviteeIP)
		{
			bool isNewIP = false;
			if (inviteeConversationName == ConversationName)
			{
				SendAck(receivedSequence,inviteeIP);
				isNewIP = AddToClientList(inviteeIP);
			}
			else 
			{
				SendNack(receivedSequence,inviteeIP);
			}
			if (isNewIP)
			{
				FireOnJoined(ConversationName, inviteeIP);
			}
		} //ProcessInviteAccept

		/// <summary>
		/// Distribute a conversation body received from a member of the group to all other members
		/// </summary>
		/// <param name="messageBody">Message body to distribute</param>
		/// <param name="messageLen">Length of the message body</param>
		/// <param name="senderIP">IP Address of the received message - member sending this message</param>
		private void DistributeConversationBody(byte [] messageBody, int messageLen, IPAddress senderIP)
		{
			msgMgr.ModifyMessageBuffferSequence(messageBody);
			EnqueueMessagePackage(messageBody, messageLen, senderIP, IPAddress.Any);
		} //DistributeConversatinBody

		/// <summary>
		/// Received a notification that a member in the group has left the group conversation
		/// </summary>
		/// <param name="sourceIP">Ip Address of the member that has left the group</param>
		private void ProcessLeaveConversation(IPAddress sourceIP)
		{
			RemoveFromClientList(sourceIP);
			FireOnLeave(ConversationName, sourceIP);
		} //ProcessLeaveConversation

		/// <summary>
		/// Process notification that an invite has been requested
		/// </summary>
		/// <param name="inviteeConversationName">Supplied conversation name - should match ours</param>
		/// <param name="requesteeIP">IP Address of the member that sent the request</param>
		private void ProcessInviteRequest(string inviteeConversationName, IPAddress requesteeIP)
		{
			byte[] sendMessage = null;
			sendMessage = msgMgr.CreateInvitation(ListenerPort);
			// queue the invitation so that the dist code sends it
			// to the requester.  This way the order is maintained properly
			EnqueueMessagePackage(sendMessage, sendMessage.Length, IPAddress.Loopback, requesteeIP);
		} //ProcessInviteRequest
		#endregion

		#region Point to Point and Multicast code
		/// <summary>
		/// Distribute Message pump - continues to distribute messages on the distQueue until the
		/// listen flag goes false.
		/// </summary>
		protected void DistributeMessagePump()
		{
			MessagePackage message = null;
			IPEndPoint ipEP        = null;
			try
			{
				while(ContinueListen())
				{
					message = DequeueMessagePackage();
					if (message != null) // they can be null if the event was triggered despite them being no messages
					{
						if (message.destinationIP.Equals(IPAddress.Any))
						{ //send to all registered IP Addresses
							DistributePackage(message);
						}
						else
						{		//send to just the supplied IP Address
							ipEP = new IPEndPoint(message.destinationIP, ClientPort);
							DoSendDetails(message.messageBody, message.messageLen, ipEP);
						} //if
					} //if
				} //while
			}
			catch (SocketException sockEx)
			{
				if(!ContinueListen())
				{
					Log.LogException(sockEx);
				} //if	
			}
			catch(Exception e)
			{
				Log.LogException(e);
			}
			finally
			{
				CloseSender();
			} //try
		} //DistributeMessagePump

		/// <summary>
		/// Route a message package from the receiver thread to the individual instance either via socket
		/// or via loopback to the local listener.
		/// </summary>
		/// <param name="message">Message to send</param>
		/// <param name="messageLen">Message length to send</param>
		/// <param name="ipMessageEP">Destination IP Endpoint</param>
		protected void DoSendDetails(byte[] message, int messageLen, IPEndPoint ipMessageEP)
		{
			if (ipMessageEP.Address.Equals(Self))
			{
				SendToLocalListener(message);
			}
			else
			{
				udpSender.Send(message, messageLen, ipMessageEP);
			}//if
		} //DoSendDetails

		/// <summary>
		/// Distribute the package to all members of the client list.
		/// </summary>
		/// <param name="package">Package to distribute.</param>
		protected void DistributePackage(MessagePackage package)
		{
			lock (_clientList)
			{
				foreach (IPEndPoint ipEP in _clientList)
				{
					if (!ipEP.Address.Equals(package.senderIP))
					{
						DoSendDetails(package.messageBody, package.messageLen, ipEP);
					}
				} //foreach
			} //lock
		} //DistributePackage

		/// <summary>
		/// Listening loopback code
		/// </summary>
		/// <param name="message">Message received.</param>
		protected void SendToLocalListener(byte[] message)
		{
			OpCodes         opCode;
			int             sequence = -1;
			int             receiveCount = 0;
			opCode = msgMgr.VerifyMessageBuffer(message, message.Length, ref sequence, ref receiveCount);
			switch (opCode)
			{
				case OpCodes.ConversationBody:
					byte [] messageBody = msgMgr.DecodeConversationBody(message, message.Length);
					ProcessConversationBody(messageBody);
					break;
				default:
					throw new System.Exception("SendToLocalListener needs to be updated to handle this message");
			} //switch
		} //SendToLocalListener
		#endregion

		#region Thread helpers

		/// <summary>
		/// Enqueue a message package for distribution. This goes both from the received loopback messages (so then
		/// can be sent to the client IPs) as well as locally sent messages so they can be sent to the client IPs.
		/// </summary>
		/// <param name="messageBody">Message to distribute.</param>
		/// <param name="messageLen">Length of message.</param>
		/// <param name="senderIP">Originator's IP Address.</param>
		/// <param name="destinationIP">Target IP Address (Any if for all IPs).</param>
		protected void EnqueueMessagePackage(byte[] messageBody, int messageLen, IPAddress senderIP, IPAddress destinationIP)
		{
			MessagePackage message = new MessagePackage(messageBody, messageLen, senderIP, destinationIP);
			lock(distQueue)	
			{
				distQueue.Enqueue(message);
			}
			Win32.SetEvent(distQEventHandle); //tell the distQ to do stuff
		} //EnqueueMessagePackage

		/// <summary>
		/// Dequeue the messages to be sent for this instance
		/// </summary>
		/// <returns>Message to send out</returns>
		protected MessagePackage DequeueMessagePackage()
		{
			MessagePackage retval = null;
			if (distQueue.Count == 0)
			{
				Win32.WaitForSingleObject(distQEventHandle, distQWaitTimeOut);
			}
			if (distQueue.Count > 0)
			{
				lock(distQueue)	// lock queue while reading from it 
				{
					retval = ((MessagePackage)distQueue.Dequeue());
				} //lock
			} //if
			return retval;
		} //DequeueMessagePackage

		/// <summary>
		/// Create event to let the distribute thread know that there is a message to send out.
		/// Must be created prior to Start.
		/// </summary>
		internal void CreateDistQEvent()
		{
			// the hex value is just a random guid to make sure that this is 
			// globally uniqeue
			string eventName = "f075b96a-c406-7721-b287-bd885ed9f7a2" + ConversationName + "_DistQ";
			distQEventHandle  = Win32.CreateEvent(eventName);
		} //CreateDistQEvent

		/// <summary>
		/// Close the dist queue event
		/// </summary>
		internal void CloseDistQEvent()
		{
			if (distQEventHandle != IntPtr.Zero)
			{
				Win32.CloseHandle(distQEventHandle);
				distQEventHandle = IntPtr.Zero;
			} //if
		} //CloseDistQEvent
		#endregion

		#region Client list methods
		/// <summary>
		/// Check whether the specified IP address has joined the conversation
		/// </summary>
		/// <param name="memberIP">IP Address to look up</param>
		/// <returns>True if the address is in the client list</returns>
		private bool IsInClientList(IPAddress memberIP)
		{
			foreach(IPEndPoint ipConvPoint in _clientList)
			{
				if (memberIP.Equals(ipConvPoint.Address))
				{
					return true;
				} //if
			} //foreach
			return false;
		} //IsInClientList

		/// <summary>
		/// Add the specified inviteeIP to the client list
		/// </summary>
		/// <param name="inviteeIP">IP Address to add</param>
		/// <returns>Flags true if the ip was added, false if not</returns>
		protected bool AddToClientList(IPAddress inviteeIP)
		{
			bool found = false;
			IPEndPoint ipEP = null;
			lock (_clientList)
			{
				foreach(IPEndPoint ipConvPoint in _clientList)
				{
					if (inviteeIP.Equals(ipConvPoint.Address))
					{
						found = true;
					} //if
				} //foreach
				if (!found)
				{
					ipEP = new IPEndPoint(inviteeIP,ClientPort);
					_clientList.Add(ipEP);
				} //if
			} //lock
			return !found;
		} //AddToClientList

		/// <summary>
		/// Remove the specified IP address from the ClientList
		/// </summary>
		/// <param name="ipToRemove">Ip Address to remove</param>
		protected void RemoveFromClientList(IPAddress ipToRemove)
		{
			lock (_clientList)
			{
				foreach(IPEndPoint ipConvPoint in _clientList)
				{
					if (ipConvPoint.Address.Equals(ipToRemove))
					{
						_clientList.Remove(ipConvPoint);
						break;
					} //if
				} //foreach
			} //lock
		} //RemoveFromClientList
		#endregion
	} //ChipmunkRemoteListener class
	#endregion Listener
}

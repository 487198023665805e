using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.CompilerServices;

namespace Chipmunk.Plugins.Remoting.Framework
{
	//=========================================================================

	/// <summary>
	/// Client side of a UDP conversation hosted by a listener.
	/// </summary>
	public class RemoteClient
	{
		#region Constructors
		/// <summary>
		/// Intialize an instance of the RemoteClient class with
		/// the specified information.
		/// </summary>
		/// <param name="conversationName">Name of conversation (application dependent - should be unique for established listener)</param>
		/// <param name="clientPort">Port that the client will listen on for invites and ongoing conversation messages</param>
		public RemoteClient(string conversationName, int clientPort) : this(conversationName, clientPort, 0, ChipmunkRemoteMode.Client)
		{} //Constructor (C,CP)
		#endregion

		#region Constants
		protected static readonly IPAddress	defaultBroadcastIP   = IPAddress.Broadcast;
		/// <summary>
		/// Maximum number of times to send before aborting
		/// </summary>
		private const int    MaxSendRetries       = 5;
		/// <summary>
		/// Maximum time to wait for an acknowledgement
		/// event before giving up on a send.
		/// </summary>
		private const int    sendWaitTimeOut      = 500;
		#endregion

		#region Properties
		// The CHIPMUNK_REMOTING_BROADCAST_IP setting (environment) replaces the default, e.g. 127.0.0.1
		// so that invitations stay on this machine.
		private IPAddress broadcastIP = Environment.GetEnvironmentVariable("CHIPMUNK_REMOTING_BROADCAST_IP") != null ?
			IPAddress.Parse(Environment.GetEnvironmentVariable("CHIPMUNK_REMOTING_BROADCAST_IP")) : defaultBroadcastIP;

		/// <summary>
		/// Get/Set IP address for doing broadcast messages
		/// </summary>
		public IPAddress BroadcastIP
		{
			get {return broadcastIP;}
			set {broadcastIP = value;}
		} //BroadcastIP

		/// <summary>
		/// The mode the Remote Client is intended to be run. Indicates
		/// a client mode or listen (host) mode.
		/// </summary>
		public ChipmunkRemoteMode Mode
		{
			get
			{
				return mode;
			}
		}

		/// <summary>
		/// Get/Set conversation name for the listener
		/// </summary>
		public string ConversationName
		{
			get                {return conversationName;}
			set                {conversationName = value;}
		}

		/// <summary>
		/// Get/Set UDP port that will be used to listen for messages
		/// </summary>
		public int ListenerPort
		{
			get                {return listenerPort;}
			set                {listenerPort = value;}
		}

		/// <summary>
		/// Get/Set UDP port that will be used to listen for incoming invitation and conversation messages
		/// </summary>
		public int ClientPort
		{
			get                {return clientPort;}
			set                {clientPort = value;}
		}
		#endregion

		#region Instance Variables
		//instance variables
		protected bool                isRunning;
		protected bool                listenFlag;
		protected Socket              socketReceive;
        protected ChipmunkRemoteMessageManager msgMgr;
		protected Thread              listenThread;
		protected UdpClient           udpSender;
		private string                conversationName;
		private int                   listenerPort = -1;			//The udp listen port
		private int                   clientPort   = -1;			//the udp port to start listening on for remote connections
		private int                   lastSendSeq  = -1;
		private bool   lastSendAcked = false;
		private IPEndPoint            listenerEP;
 		private IntPtr                sendSyncEventHandle = IntPtr.Zero;
		private ClientStates          clientState;
		private ChipmunkRemoteMode       mode;
		#endregion

		#region Helper Methods
		protected virtual int GetReceivePort()
		{
			return ClientPort;
		} //GetReceivePort
		#endregion


		#region Start/Stop methods

		/// <summary>
		/// Protected constructor used by this class and by derived classes
		/// such as RemoteListener.
		/// </summary>
		/// <param name="conversationName">Name for conversation</param>
		/// <param name="clientPort">Client port</param>
		/// <param name="listenerPort">Listener port</param>
		/// <param name="mode">Instance mode</param>
		protected RemoteClient(string conversationName, int clientPort, int listenerPort, ChipmunkRemoteMode mode)
		{
			ConversationName     = conversationName;
			ListenerPort    = listenerPort;
			ClientPort      = clientPort;
			this.mode = mode;
		} //Constructor - protected (C,LP,BP,ES)

		/// <summary>
		/// Start the Chipmunk Remote Listener - begins listening for invitation messages
		/// so clients can join the conversation
		/// </summary>
		public void Start()
		{
			if (isRunning)
				throw new InvalidOperationException("Cannot start an already running instance");			

			if (ListenerPort==-1 || ClientPort==-1)
			{
				throw new ArgumentException("Must set Listener and Client ports prior to calling Start");
			}
			if (ConversationName==null)
			{
				throw new ArgumentException("Must set conversation name prior to calling Start");
			}

			isRunning = true;
			msgMgr = new ChipmunkRemoteMessageManager(ConversationName);

			SetListenFlag(true);

			// create listener thread
			listenThread = new Thread(new ThreadStart(ReceiveMessagePump));
			listenThread.Start();
			
			// create a copy for sending messages
			udpSender = new UdpClient();

			DoStartDetails();
		} //Start

		/// <summary>
		/// Do the specifics for starting this instance.
		/// </summary>
		protected virtual void DoStartDetails()
		{
			CreateSendSyncEvent();
			SetClientState(ClientStates.WaitingForInvitation);
		} //DoStartDetails

		/// <summary>
		/// Stop an instance that has previously been started.
		/// </summary>
		public void Stop()
		{
			if (isRunning)
			{
				DoStopDetails();
				SetListenFlag(false);
				CloseSender();
				CloseReceiver();
				isRunning = false;
			} //if
		} //Stop

		/// <summary>
		/// Do the specific details of the stoping process.
		/// </summary>
		protected virtual void DoStopDetails()
		{
			if (IsInConversation)
			{
				byte[] leaveMessage = msgMgr.CreateLeaveConversation();
				DoSend(leaveMessage);
				FireOnLeave(ConversationName, listenerEP.Address);
			}

			CloseSendSyncEvent();
		} //DoStopDetails


		/// <summary>
		/// Flag to check if the class instance is started
		/// </summary>
		public bool IsRunning
		{
			get {return isRunning;}
		}

		#endregion

		#region ReceptionRoutines

		public virtual bool IsInConversation
		{
			get {return GetClientState() == ClientStates.InConversation;}
		}

		/// <summary>
		/// Message receive thread
		/// </summary>
		protected void ReceiveMessagePump()
		{
			OpCodes opCode;
			int sequence = -1;
			int receiveCount = 0;
			EndPoint ipEPSender    = new IPEndPoint (IPAddress.Any, 0);
			IPEndPoint ipEPReceiver= new IPEndPoint (IPAddress.Any, GetReceivePort());
			byte[] messageDataBuffer = new byte[8192];
			int messageLen = -1;

			try
			{
				// setup a socket to listen on the particular port
				socketReceive = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				socketReceive.Bind(ipEPReceiver);

				while(ContinueListen())
				{
					// get client messages
					messageLen  = socketReceive.ReceiveFrom(messageDataBuffer, ref ipEPSender);
					try
					{
						opCode      = msgMgr.VerifyMessageBuffer(messageDataBuffer, messageLen, ref sequence, ref receiveCount);
						ReceiveDispatchMessage(opCode, ((IPEndPoint)ipEPSender), messageDataBuffer, messageLen, sequence);
					}
					catch (Exception dispatchEx)
					{
						Log.LogException(dispatchEx);
					}
				}
			}
			catch (SocketException sockEx)
			{
				if(ContinueListen())
				{
					//IOCTL errors may be due to a CLOSE request for the socket due to a contorl Dispose - there is nothing
					//the user can do about this - so we eat the error as long as we aren't shutting down!
					Log.LogException(sockEx);
				}
				else
				{
					//we are shutting down. Eat error - do nothing
				} //if
			}
			catch(Exception e)
			{
				Log.LogException(e);
			}
			finally
			{
				CloseReceiver();
			} //try
		} //ReceiveMessagePump

		/// <summary>
		/// Dispatch incoming message according to conversation state
		/// </summary>
		/// <param name="opCode">Operation code (</param>
		/// <param name="ipMessageEP"></param>
		/// <param name="messageData"></param>
		/// <param name="messageLen"></param>
		/// <param name="sequence"></param>
		protected virtual void ReceiveDispatchMessage(OpCodes opCode, IPEndPoint ipMessageEP, 
			byte[] messageData, int messageLen, int sequence)
		{
			ChipmunkRemoteInviteMessage inviteMsg = null;
			int  ackSeq;
			int  nackSeq;
			byte[] bodyMessage;
			string conversationToLeave;
			ClientStates state = GetClientState();

			switch (state)
			{
				case ClientStates.WaitingForInvitationAck:
					switch (opCode)
					{
						case OpCodes.Ack:
							ackSeq = msgMgr.DecodeAck(messageData, messageLen);
							ProcessAck(ackSeq);
							break;
						case OpCodes.Nack:
							nackSeq = msgMgr.DecodeNack(messageData, messageLen);
							ProcessNack(nackSeq);
							break;
						default:
							break;
					} //switch opCode		
					break;

				case ClientStates.InConversation:
					switch (opCode)
					{
						case OpCodes.ConversationBody:
							bodyMessage = msgMgr.DecodeConversationBody(messageData, messageLen);
							ProcessConversationBody(bodyMessage);
							break;
						case OpCodes.TerminateConversation:
							conversationToLeave = msgMgr.DecodeLeaveConversation(messageData, messageLen);
							ProcessTerminateConversation(conversationToLeave);
							break;
						case OpCodes.Ack:
							ackSeq = msgMgr.DecodeAck(messageData, messageLen);
							ProcessAck(ackSeq);
							break;
						case OpCodes.Nack:

							nackSeq = msgMgr.DecodeNack(messageData, messageLen);
							ProcessNack(nackSeq);
							break;
						default:
							break;
					} //switch opCode
					break;

				case ClientStates.WaitingForInvitation:
					if (opCode == OpCodes.Invite)
					{
						//parse the meesage and drop if not for us...
						inviteMsg = msgMgr.DecodeInvitation(messageData, messageLen, ipMessageEP);
						DoInviteAccept(inviteMsg);
						SetClientState(ClientStates.WaitingForInvitationAck);					
					}
					else
					{
						//We don't care what the message was
						break;
					} //if
					break;

				default:
					break;
			} //switch currentState
		} //ReceiveDispatchMessage

		/// <summary>
		/// Get the conversation state
		/// </summary>
		protected ClientStates GetClientState()
		{
			return clientState;
		}

		/// <summary>
		/// Set the conversation state
		/// </summary>
		/// <param name="newState"></param>
		protected void SetClientState(ClientStates newState)
		{
			clientState = newState;
		}

		/// <summary>
		/// Set the flag for whether or not to continue with the message pump
		/// </summary>
		/// <param name="status">New Value for flag</param>
		protected void SetListenFlag(bool status)
		{
			listenFlag = status;
		} //SetListendFlag

		/// <summary>
		/// Flag for continuing with the message pump
		/// </summary>
		protected bool ContinueListen()
		{
			return listenFlag;
		} //ContinueListen

		/// <summary>
		/// Accept an invitation to join the specified conversation on a background thread
		/// </summary>
		/// <param name="inviteMsg">Passed in Invitation - contains conversation name and port to connect to</param>
		internal void DoInviteAccept(ChipmunkRemoteInviteMessage inviteMsg)
		{
			string inviteePort;
			inviteePort = inviteMsg.port.ToString();
			listenerEP = new IPEndPoint(inviteMsg.ipAddress, inviteMsg.port);
			
			//start a new thread to send the message - a sync event will put us back at a point where we can continue
			//with the normal message pump processing while the invitee ack is being processed
			Thread sendThread = new Thread(new ThreadStart(BackgroundInviteAccept));
			sendThread.Start();
		} //DoInviteAccept

		/// <summary>
		/// Background thread for handling sending an invite accept to the host with sync notification and
		/// retry handling
		/// </summary>
		internal void BackgroundInviteAccept()
		{
			byte[] sendMessage = msgMgr.CreateInvitationAccept();
			//sequence is number of messages sent - current is fine...
			bool sendStatus = SendToListener(sendMessage, msgMgr.CurrentSeq);
			if (sendStatus) //In Conversation!
			{
				SetClientState(ClientStates.InConversation);
				FireOnJoined(ConversationName, listenerEP.Address);
			} 
            else
			{
				SetClientState(ClientStates.WaitingForInvitation);
			} //if
		} //BackgroundInvitAccept

		/// <summary>
		/// Process an incoming acknowledgement for this conversation
		/// </summary>
		/// <param name="ackSeq">ack sequence number</param>
		private bool ProcessAck(int ackSeq)
		{
			bool retval = (lastSendSeq == ackSeq);
			SetLastSendAcked(retval);
			Win32.SetEvent(sendSyncEventHandle);
			return retval;
		} //ProcessAck

		/// <summary>
		/// Process a negative acknowledgement for this conversation
		/// </summary>
		/// <param name="nackSeq"></param>
		private void ProcessNack(int nackSeq)
		{
			SetLastSendAcked(false);
			Win32.SetEvent(sendSyncEventHandle);
		} //ProcessNack

		/// <summary>
		/// Conversation body message received - give to app via Receive event
		/// </summary>
		/// <param name="messageBody"></param>
		protected void ProcessConversationBody(byte [] messageBody)
		{
			FireOnReceive(messageBody);
		} //ProcessConversationBody

		/// <summary>
		/// Notification that the conversation has been terminated by the listener
		/// </summary>
		/// <param name="conversationToLeave"></param>
		private void ProcessTerminateConversation(string conversationToLeave)
		{
			if (conversationToLeave == ConversationName)
			{
				SetClientState(ClientStates.WaitingForInvitation);
				FireOnTerminate(ConversationName);
			} //if
		} //ProcessTerminateConversation

		/// <summary>
		/// Close the receiver socket
		/// </summary>
		protected void CloseReceiver()
		{
			if(socketReceive != null)
			{
				socketReceive.Close();
			} //if
		}  //CloseReceiver
		#endregion

		#region Send Routines
		/// <summary>
		/// Send a message to the conversation
		/// </summary>
		/// <param name="payload">Conversation payload to send</param>
		public bool Send(Chipmunk.Plugins.Interfaces.IPayload payload)
		{
			string xml = payload.ToXml();

			byte [] data = System.Text.Encoding.Unicode.GetBytes(xml);

			return Send (data, 0, data.Length);
		} //Send

		/// <summary>
		/// Send a message to the conversation
		/// </summary>
		/// <param name="data">Conversation message body to send</param>
		/// <param name="startPos">Start position in the data</param>
		/// <param name="length">Number of bytes to send</param>
		protected bool Send(byte [] data, int startPos, int length)
		{
			if(!IsInConversation)
			{
				throw new System.ApplicationException("Cannot send a message until connected to the host listener");
			} //if
			byte[] sendMessage = msgMgr.CreateConversationBody(data, startPos, length);
			
			return DoSend(sendMessage);
		} //Send

		protected virtual bool DoSend(byte[] messageBody)
		{
			return SendToListener(messageBody, msgMgr.CurrentSeq);
		} //DoSend

		/// <summary>
		/// Cleanup the sender
		/// </summary>
		protected void CloseSender()
		{
			if(udpSender != null)
			{
				// A listener's distribute thread and Stop both close it; two closes at once throw
				// under Mono, one after the other do not.
				lock(udpSender)
				{
					udpSender.Close();
				}
			}//if
		} //CloseSender

		/// <summary>
		/// Get the last thread acked flag
		/// Created because it's only synchronized on 32 bit..must be
		/// a getter and setter to be sure
		/// </summary>
		private bool GetLastSendAcked()
		{
			return lastSendAcked;
		} //GetLastSendAcked

		/// <summary>
		/// Set the last thread acked flag.
		/// Created because it's only synchronized on a 32 bit
		/// architecture.
		/// </summary>
		private void SetLastSendAcked(bool newValue)
		{
			lastSendAcked = newValue;
		}

		/// <summary>
		/// Send a message to the listener endpoint
		/// waits for the ack - retires if no ack received
		/// </summary>
		/// <param name="messageBody">Unencoded message to send</param>
		/// <param name="sequence">Sequence number to help manage ack/nack</param>
		internal bool SendToListener(byte[] messageBody, int sequence)
		{
			//record the sequence number sent to wait for ack...
			lastSendSeq = sequence;
			SetLastSendAcked(false);
 
			for (int retryCount=0; (retryCount < MaxSendRetries) && (GetLastSendAcked() == false); retryCount++)
			{
				udpSender.Send(messageBody, messageBody.Length, listenerEP);
				//send was successful, wait for ack...bg thread will wake us when it comes in...
				Win32.WaitForSingleObject(sendSyncEventHandle, sendWaitTimeOut);
			} //for
			return GetLastSendAcked();
		} //SendToListener

		#endregion

		#region Invite methods
		/// <summary>
		/// Send a request to the conversation host to be invited
		/// </summary>
		/// <param name="port">Port on which the host should respond</param>
		public virtual void SendInviteRequest(int port)
		{
			if (IsInConversation) throw new System.ApplicationException("You are already in a conversation");
			byte[] sendMessage = msgMgr.CreateInvitationRequest();
			IPEndPoint listenerEP = new IPEndPoint(BroadcastIP, port);
			udpSender.Send(sendMessage, sendMessage.Length, listenerEP);
		} //SendInviteRequest
		#endregion Invite

		#region Event SyncHandling
		/// <summary>
		/// Create Sync event to be used by background threads for syncronized writes
		/// Only client ever does sends. This must be called prior to creating the distribution listener.
		/// </summary>
		internal void CreateSendSyncEvent()
		{
			// the hex value is just a random guid to make sure that this is 
			// globally uniqeue
			string eventName = "f075b96a-c406-7721-b287-bd885ed9f7a2" + ConversationName + "_SendSync";
			sendSyncEventHandle  = Win32.CreateEvent(eventName);
		} //CreateSendSyncEvent

		/// <summary>
		/// Close the Send Sync event.
		/// </summary>
		internal void CloseSendSyncEvent()
		{
			if (sendSyncEventHandle != IntPtr.Zero)
			{
				Win32.CloseHandle(sendSyncEventHandle);
				sendSyncEventHandle = IntPtr.Zero;
			} //if
		} //CloseSendSyncEvent
		#endregion

		#region EventHandling
		/// <summary>
		/// Event fired when the local class has joined a chipmunk group
		/// </summary>
		public event JoinedEventHandler OnJoined;

		/// <summary>
		/// Fires the joined event.
		/// </summary>
		/// <param name="conversationName">Conversation name.</param>
		/// <param name="ipMember">Ip member.</param>
		protected void FireOnJoined(string conversationName, IPAddress ipMember)
		{
			if (OnJoined != null)
			{
				OnJoined(this, new JoinedEventArgs(conversationName, ipMember));
			}
		} //FireJoined


		/// <summary>
		/// Event fired to indicate leaving a chipmung conversation
		/// </summary>
		public event LeaveEventHandler OnLeave;

		/// <summary>
		/// Fires the leave event.
		/// </summary>
		/// <param name="conversationName">Conversation name.</param>
		/// <param name="ipMember">Ip member.</param>
		protected void FireOnLeave(string conversationName, IPAddress ipMember)
		{
			if (OnLeave != null)
			{
				OnLeave(this, new LeaveEventArgs(conversationName, ipMember));
			}
		} //FireLeave

		/// <summary>
		/// Event fired when a message is receive within the current chipmunk group
		/// </summary>
		public event ReceiveEventHandler OnReceive;

		/// <summary>
		/// Fires the receive event.
		/// </summary>
		/// <param name="message">Message.</param>
		protected void FireOnReceive(byte [] message)
		{
			if (OnReceive != null)
			{
				OnReceive(this, new ReceiveEventArgs(message));
			}
		} //FireReceive

		/// <summary>
		/// Event fired when the structure is told to end the chipmunk group
		/// </summary>
		public event TerminateEventHandler OnTerminate;

		/// <summary>
		/// Fires the terminate event.
		/// </summary>
		/// <param name="conversationName">Conversation name.</param>
		protected void FireOnTerminate(string conversationName)
		{
			if (OnTerminate != null)
			{
				OnTerminate(this, new TerminateEventArgs(conversationName));
			}
		} //FireTerminate
		#endregion

	} // RemoteClient class
} //Chipmunk.Plugin.Remoting.Framework

using System;
using System.Net;

namespace Chipmunk.Plugins.Remoting.Framework
{
	#region Public Event Args

	/// <summary>
	/// Event data carrying a received payload.
	/// </summary>
	public class ReceiveEventArgs : EventArgs
	{
		/// <summary>
		/// Payload
		/// </summary>
		public readonly Chipmunk.Plugins.Interfaces.IPayload Payload;

		internal ReceiveEventArgs(byte [] messageBody)
		{
			// The bytes are read as UTF-16 little-endian, so the sender must encode the XML the
			// same way or the payload text comes out garbled.
			string xml = System.Text.Encoding.Unicode.GetString(messageBody, 0, messageBody.Length);
			Payload = Chipmunk.Plugins.Remoting.Framework.Payload.FromXml(xml);
		}
	} //ReceiveEventArgs

	public class JoinedEventArgs
	{
		/// <summary>
		/// Conversation Name
		/// </summary>
		public readonly string ConversationName;

		/// <summary>
		/// Joining IP Address
		/// </summary>
		public readonly IPAddress IPMember;

		internal JoinedEventArgs(string conversationName, IPAddress ipMember)
		{
			ConversationName = conversationName;
			IPMember = ipMember;
		} //Constructor	
	} //JoinedEventArgs

	public class LeaveEventArgs
	{
		/// <summary>
		/// Conversation Name
		/// </summary>
		public readonly string ConversationName;
	
		/// <summary>
		/// Leaving IP Address
		/// </summary>
		public readonly IPAddress IPMember;

		internal LeaveEventArgs(string conversatioName, IPAddress ipMember)
		{
			ConversationName = conversatioName;
			IPMember = ipMember;
		} //Constructor	
	} //LeaveEventArgs

	public class TerminateEventArgs
	{
		/// <summary>
		/// Conversation Name
		/// </summary>
		public readonly string ConversationName;

		internal TerminateEventArgs(string conversatioName)
		{
			ConversationName = conversatioName;
		} //Constructor	

	} //TerminateEventArgs
	#endregion

	#region Distribute/Test Event Args
	/// <summary>
	/// Message queued for distribution.
	/// </summary>
	public class MessagePackage
	{
		internal byte[] messageBody;
		internal int    messageLen;
		internal IPAddress senderIP;
		internal IPAddress destinationIP;


		/// <summary>
		/// Keeps a private copy of the first messageLen bytes, so later reuse of the caller's
		/// buffer does not change the package.
		/// </summary>
		internal MessagePackage(byte[] messageBody, int messageLen, IPAddress senderIP, IPAddress destinationIP)
		{
			//set up our object variables with copies of the send data
			this.messageBody = new byte[messageLen]; //this represents the udp buffer to be sent
			// For example, a 1024-byte receive buffer with messageLen 40 gives a 40-byte array. A
			// messageLen larger than the buffer makes Array.Copy throw.
			System.Array.Copy(messageBody, 0, this.messageBody, 0, messageLen);
			this.messageLen = messageLen;
			this.senderIP = senderIP;
			this.destinationIP = destinationIP;
		} //Constructor
	}
	#endregion
}

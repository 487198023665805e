/*
 * Holds a decoded invitation's conversation name, and the address and port that a client turns
 * into its listener endpoint when it accepts.
 */
using System.Net;
using System.Net.Sockets;

namespace Chipmunk.Plugins.Remoting.Framework
{
	/// <summary>
	/// Decoded invitation message.
	/// </summary>
	internal class ChipmunkRemoteInviteMessage
	{
		public string conversationName;
		public IPAddress ipAddress;
		public int port;

		/// <summary>
		/// Takes arguments as name, port, address, which is not the field order.
		/// </summary>
		internal ChipmunkRemoteInviteMessage(string conversationName, int port, IPAddress ipAddress)
		{
			this.conversationName = conversationName;
			this.port = port;
			this.ipAddress = ipAddress;
		}
	} //ChipmunkRemoteInviteMessage
}

/*
 * Completes each asynchronous accept. It wraps the new socket in a TCPClient that removes itself
 * on dispose, forwards the client's events, announces the client and starts its receive loop, then
 * queues the next accept while the listener is still listening.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Chipmunk.Plugins.TCPServer
{
    internal sealed class TCPListener : Listener
	{
		internal override void OnAccept(IAsyncResult ar)
		{
			try
			{
				Socket clientSocket = ListenSocket.EndAccept(ar);

				if (clientSocket != null)
				{
					TCPClient tcpClient = new TCPClient(clientSocket,
                        new DestroyDelegate(this.RemoveClient));

					AddClient(tcpClient);

                    tcpClient.ReceiveMessage += new MessageHandler(this.OnReceiveMessage);
                    tcpClient.ReceivePayload += new PayloadHandler(this.OnReceivePayload);

                    Payload payload = new Payload(17, "OnTCPServerClientAccepted");
                    payload.Variables.Add(new Variable("IPAddress", tcpClient.RemoteAddress));

                    OnReceivePayload(payload);

					tcpClient.StartHandshake();
				}
			}
			catch{}

			// Errors from EndAccept, such as those after Stop closes the socket, are swallowed;
			// the next accept is queued only while a listening socket remains.
			try
			{
				if (ListenSocket != null && Listening)
				{
					ListenSocket.BeginAccept(new AsyncCallback(this.OnAccept), null);
				}
			}
			catch{}
		}

		public override String ToString ()
		{
			return "TCP service running on " + Program.IPAddress + ":" + Program.Port;
		}
	}
}

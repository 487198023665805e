/*
 * Reads one client's stream as ASCII, splits it into messages ended by byte 4, turns each message
 * into a payload from XML and answers the client with fixed byte replies. Each receive callback
 * appends to a pending string, handles the complete messages, then queues the next receive; a
 * zero-byte read or a socket error disposes the client.
 */
using System;
using System.Text;
using System.Net.Sockets;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins.TCPServer
{
	internal sealed class TCPClient : Client
	{
		private AsyncCallback receiveCallback;
        private String tcpMessage = string.Empty;

		internal TCPClient (Socket clientSocket, DestroyDelegate destroyer) : base(clientSocket, destroyer)
		{}

		private AsyncCallback ReceiveCallback
		{
			get
			{
				if (receiveCallback == null)
				{
					receiveCallback = new AsyncCallback (this.OnReceiveMessage);
				}
				return receiveCallback;
			}
			set
			{
				receiveCallback = value;
			}
		}

        internal override void StartHandshake()
        {
            try 
			{ 
				// Starts the receive loop; if the socket is no longer connected, or the read
				// cannot begin, the client is disposed at once.
				if (ClientSocket.Connected)
				{
					ClientSocket.BeginReceive (Buffer, 0, Buffer.Length, SocketFlags.None, 
						ReceiveCallback, ClientSocket); 
				}
				else
				{
					Dispose ();
				}
			} 
			catch { Dispose (); }
        }

        private void OnReceiveMessage(IAsyncResult ar)
        {
            //Get the number of bytes received
            int numBytes = 0;
            try { numBytes = ClientSocket.EndReceive(ar); }
            catch { numBytes = -1; }

            // Zero bytes means the peer closed its side, and -1 marks a failed EndReceive. Both
            // end the client through Dispose, and no further receive is queued.
            if (numBytes <= 0)
            {
                Dispose();
                return;
            }

            lock (this.tcpMessage)
            {
                this.tcpMessage += Encoding.ASCII.GetString(this.Buffer, 0, numBytes);

                // Pending text longer than the 4096-byte buffer is dropped whole. Example: 3000
                // characters without a terminator plus 2000 more gives 5000, so all 5000 are
                // discarded, including any complete messages in that read, and the error reply is
                // sent.
                if (this.tcpMessage.Length > this.Buffer.Length)
                {
                    this.tcpMessage = String.Empty;
                    SendBytes(new byte[] { 126, 69, 82, 82, 79, 82, 32, 35, 49, 32, 48, 32, 79, 75, 4 });
                }
                else
                {
                    // Handles every message ended by byte 4 in the buffer, and keeps the rest for
                    // the next read. Example: "A␄B␄C" processes A and B and keeps "C". An empty
                    // message (a lone byte 4) is skipped.
                    while (this.tcpMessage.IndexOf((char) 4) > -1)
                    {
                        string[] segments = this.tcpMessage.Split(new char[] { (char) 4 }, 2);

                        if (segments[0].Length > 0)
                        {
                            ProcessMessage(segments[0]);
                        }

                        this.tcpMessage = segments[1];
                    }
                }
            }

            try
            {
                ClientSocket.BeginReceive(Buffer, 0, Buffer.Length, SocketFlags.None,ReceiveCallback, null);
            }
            catch { Dispose(); }
        }

        private void ProcessMessage(String tcpMessage)
        {
            try
            {
                IPayload payload = Payload.FromXml(tcpMessage);

                // A null payload is ignored, and no reply is sent.
                if (payload != null)
                {
                    // The sender's address is added so that handlers can tell which client sent it
                    // and can reply through SendToClient.
                    payload.Variables.Add(new Variable("IPAddress", this.RemoteAddress));
                    OnReceivePayload(payload);
                    SendBytes(new byte[] { 126, 49, 32, 79, 75, 4 });
                }
            }
            catch (Exception payloadException)
            {
                SendBytes(new byte[] { 126, 69, 82, 82, 79, 82, 32, 35, 50, 32, 48, 32, 79, 75, 4 });
                OnReceiveMessage(String.Format("An incoming TCP Message could not be converted to a Payload object. {0}", payloadException.ToString()));
            }

        }

        internal void SendBytes(byte[] bytes)
        {
			// Write the bytes to the TCP client
			try
			{
				// Sends synchronously on the caller's thread; a send failure disposes the client,
				// which removes it from the listener.
				if (ClientSocket != null && ClientSocket.Connected)
				{
					ClientSocket.Send(bytes);
				}
			}
			catch { this.Dispose(); }
        }
    }
}

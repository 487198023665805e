/*
 * Wraps one accepted connection. It holds the socket, a 4096-byte receive buffer for subclasses
 * and the peer's address, and passes payloads and log messages up through its two events. Dispose
 * is the only teardown path: it shuts down and closes the socket, announces the disconnect as a
 * payload, then calls the destroyer delegate supplied by the owner, which for accepted clients
 * removes the client from the listener's list.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins.TCPServer
{
    internal abstract class Client : IDisposable
    {
        private DestroyDelegate destroyer;
        private byte[] buffer = new byte[0x1000];
        private Socket clientSocket;
        private string remoteAddress = string.Empty;
        private MessageHandler messageReceived;
        private PayloadHandler payloadReceived;

        /// <summary>
        /// The Synchronized accessors lock on the instance, so concurrent adds and removes do not
        /// lose handlers.
        /// </summary>
        internal event MessageHandler ReceiveMessage
		{
			#region ReceiveMessage Implementation

			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{
				messageReceived += value; 
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove 
			{
                messageReceived -= value; 
			}

			#endregion
		}

        internal event PayloadHandler ReceivePayload
		{
			#region ReceivePayload Implementation

			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{
                payloadReceived += value; 
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove 
			{
                payloadReceived -= value;
			}

			#endregion
		}

        internal Client()
        {
            ClientSocket = null;
            destroyer = null;
        }

        internal Client(Socket clientSocket, DestroyDelegate destroyer)
        {
            ClientSocket = clientSocket;
            // Captured once here because Dispose reports it after the socket has been closed and
            // set to null, when RemoteEndPoint can no longer be read.
            remoteAddress = clientSocket.RemoteEndPoint.ToString();
            this.destroyer = destroyer;
        }

        internal Socket ClientSocket
        {
            get
            {
                return clientSocket;
            }
            set
            {
                // Assigning a new socket, or null, first closes the socket held before.
                if (clientSocket != null)
                {
                    clientSocket.Close();
                }
                clientSocket = value;
            }
        }

        protected byte[] Buffer
        {
            get
            {
                return buffer;
            }
        }

        protected internal string RemoteAddress
        {
            get
            {
                return remoteAddress;
            }
        }

        public void Dispose()
        {
            try
            {
                if (ClientSocket != null)
                {
                    // Shutdown ends both directions before Close. On a connection the peer has
                    // already broken (reset) it throws; that is caught so the client is still closed.
                    ClientSocket.Shutdown(SocketShutdown.Both);
                }
            }
            catch (SocketException)
            {
            }
            finally
            {
                // The disconnect payload is sent only while a socket is still held, so a second
                // Dispose call does not announce it again; the destroyer below still runs on each
                // call.
                if (ClientSocket != null)
                {
                    ClientSocket.Close();

                    ClientSocket = null;

                    Payload payload = new Payload(17, "OnTCPServerClientDisconnected");
                    payload.Variables.Add(new Variable("IPAddress", this.RemoteAddress));

                    OnReceivePayload(payload);
                }

                if (this.destroyer != null)
                {
                    this.destroyer(this);
                }
            }
        }

        protected internal void OnReceivePayload(IPayload payload)
        {
            if (payloadReceived != null)
            {
				// Handlers run synchronously on the calling thread, such as the socket receive
				// callback in TCPClient.
				payloadReceived(payload);
			}
        }

        protected internal void OnReceiveMessage(string message)
        {
            if (messageReceived != null)
            {
				messageReceived(message); 
			}
        }

        internal abstract void StartHandshake();
    }
}

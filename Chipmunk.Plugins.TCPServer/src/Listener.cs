/*
 * Accepts TCP connections on the address and port held in Program settings and keeps the list of
 * connected clients. Start binds the socket and begins an asynchronous accept whose callback,
 * OnAccept, the subclass supplies. Stop or Dispose disposes every client, closes the listening
 * socket and raises Stopped. Messages, payloads, Started and Stopped are raised through
 * BeginInvoke on each subscribed handler separately, so a slow or failing handler neither blocks
 * the socket thread nor stops the others; the completion callbacks call EndInvoke and discard any
 * handler exception.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins.TCPServer
{
    /// <summary>
    /// The owner passes RemoveClient as this delegate, so a disposed client takes itself out of the
    /// list.
    /// </summary>
    internal delegate void DestroyDelegate(Client client);
    internal delegate void MessageHandler(string message);
    internal delegate void PayloadHandler(IPayload payload);

    internal abstract class Listener
    {
        private List<Client> clients = new List<Client>();
        private MessageHandler messageReceived;
        private PayloadHandler payloadReceived;
        private EventHandler started;
        private EventHandler stopped;
        protected bool disposed;
        /// <summary>
        /// Static, so Stop calls on every Listener instance share one lock rather than one lock per
        /// instance.
        /// </summary>
        private static object syncRoot = new object();
        protected bool listening;
        private Socket listener;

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

        internal event EventHandler Started
        {
            #region Started Implementation

            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                started += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                started -= value;
            }

            #endregion
        }

        internal event EventHandler Stopped
        {
            #region Stopped Implementation

            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                stopped += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                stopped -= value;
            }

            #endregion
        }

        #region Destructors

        /// <summary>
        /// The finalizer only marks the object disposed; sockets and clients are released only by
        /// an explicit Dispose.
        /// </summary>
        ~Listener()
        {
            CleanUp(false);
        }

        private void CleanUp(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Release unmanaged Resources 
                    if (listening)
                    {
                        // Each client's Dispose calls its destroyer, RemoveClient, which takes it
                        // out of this list; a copy is walked, as a client also drops itself on
                        // its own thread when its peer disconnects.
                        foreach (Client client in this.clients.ToArray())
                        {
                            client.Dispose();
                        }
                        if (ListenSocket != null)
                        {
                            try
                            {
                                // The finally resets the state and raises Stopped even if Close
                                // throws.
                                ListenSocket.Close();
                            }
                            finally
                            {
                                listening = false;
                                ListenSocket = null;
                                OnListenerEvent(stopped);
                            }
                        }
                    }
                }
            }
            // Set even when nothing was released (not listening, or called from the finalizer), so
            // a later Dispose does nothing.
            disposed = true;
        }

        #endregion

        public  void Dispose()
        {
            CleanUp(true);
            // SuppressFinalize skips the finalizer, which would only set the disposed flag again.
            GC.SuppressFinalize(this);
        }

        protected Socket ListenSocket
        {
            get
            {
                return listener;
            }
            set
            {
                listener = value;
            }
        }

        protected internal bool Listening
        {
            get
            {
                return listening;
            }
        }

        protected internal List<Client> Clients
        {
            get
            {
                return clients;
            }
        }

        private void Listen()
        {
            IPAddress address = IPAddress.Parse(Program.IPAddress);
            this.ListenSocket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            this.ListenSocket.Bind(new IPEndPoint(address, Program.Port));
            // The backlog of 50 is the queue length requested for connections that OnAccept has
            // not yet taken.
            this.ListenSocket.Listen(50);
            this.ListenSocket.BeginAccept(new AsyncCallback(this.OnAccept), this.ListenSocket);
            // The flag is set only after the first accept is queued, so a failure above leaves
            // Listening false and Start can be called again.
            this.listening = true;
        }

        internal abstract void OnAccept(IAsyncResult ar);

        protected internal void Stop()
        {
            object obj2;
            Monitor.Enter(obj2 = syncRoot);
            try
            {
                if (!this.Listening)
                {
                    return;
                }
                // Clients are disposed before the listening socket closes, in the same order as in
                // CleanUp.
                foreach (Client client in this.clients.ToArray())
                {
                    client.Dispose();
                }
                try
                {
                    if (this.ListenSocket != null)
                    {
                        this.ListenSocket.Close();
                    }
                }
                finally
                {
                    // Runs even if Close throws, so the listener ends up not listening and Stopped
                    // is raised; the exception itself still leaves Stop after the lock is
                    // released.
                    if (this.ListenSocket != null)
                    {
                        this.ListenSocket = null;
                    }
                    this.listening = false;
                    this.OnListenerEvent(this.stopped);
                }
            }
            finally
            {
                Monitor.Exit(obj2);
            }
        }

        public abstract override string ToString();

        protected internal void Start()
        {
            // Calling Start while already listening does nothing.
            if (this.Listening)
            {
                return;
            }
            try
            {
                this.Listen();
                this.OnListenerEvent(this.started);
            }
            catch (Exception exception1)
            {
                // Clears a socket that may have been created before Bind or Listen failed, so the
                // next Start builds a new one.
                this.ListenSocket = null;
                if (messageReceived != null)
                {
                    // Example: a bind failure produces the heading, a new line, then the exception
                    // message on one line, followed directly by any inner exception message with
                    // no separator.
                    string message = string.Format("Start TCP Event Server Error: {0}{1}{2}", Environment.NewLine, exception1.Message.Replace("\r\n", " "), (exception1.InnerException != null) ? exception1.InnerException.Message : "");
                    this.OnReceiveMessage(message);
                }
            }
        }

        protected void AddClient(Client client)
        {
            // Adding a client that is already in the list does nothing, so each client appears
            // once.
            if (this.Clients.IndexOf(client) == -1)
            {
                this.Clients.Add(client);
            }
        }

        protected void RemoveClient(Client client)
        {
            // Serves as each TCPClient's destroyer; a client that is not in the list is ignored,
            // which covers repeated Dispose calls.
            this.Clients.Remove(client);
        }

        internal int GetClientCount()
        {
            return this.Clients.Count;
        }

        protected void OnReceiveMessage(string message)
        {
            if (messageReceived != null)
            {
                MessageHandler handler;
                // Each handler is started separately on the thread pool; a failure to start one is
                // swallowed, so the remaining handlers still receive the message.
                foreach (MessageHandler handler2 in messageReceived.GetInvocationList())
                {
                    handler = handler2;
                    try
                    {
                        handler.BeginInvoke(message, new AsyncCallback(this.OnReceiveMessageComplete), null);
                    }
                    catch{}
                }
            }
        }

        /// <summary>
        /// Uses the same per-handler dispatch as OnReceiveMessage, for payloads from clients and
        /// from OnAccept.
        /// </summary>
        protected void OnReceivePayload(IPayload payload)
        {
            if (payloadReceived != null)
            {
                PayloadHandler handler;
                foreach (PayloadHandler handler2 in payloadReceived.GetInvocationList())
                {
                    handler = handler2;
                    try
                    {
                        handler.BeginInvoke(payload, new AsyncCallback(this.OnReceivePayloadComplete), null);
                    }
                    catch{}
                }
            }
        }

        /// <summary>
        /// Takes the handler field to raise, started or stopped, and passes this listener as the
        /// sender.
        /// </summary>
        protected void OnListenerEvent(EventHandler handler)
        {
            if (handler != null)
            {
                EventHandler handler2;
                foreach (EventHandler handler3 in handler.GetInvocationList())
                {
                    handler2 = handler3;
                    try
                    {
                        handler2.BeginInvoke(this, EventArgs.Empty, new AsyncCallback(this.OnEventHandlerComplete), null);
                    }
                    catch{}
                }
            }
        }

        protected void OnReceiveMessageComplete(IAsyncResult result)
        {
            // The result comes from a delegate BeginInvoke call in this class, so it is an
            // AsyncResult whose AsyncDelegate is the handler that ran.
            AsyncResult result2 = (AsyncResult) result;
            MessageHandler asyncDelegate = (MessageHandler) result2.AsyncDelegate;
            // EndInvoke completes the call and rethrows any exception the handler threw; that
            // exception is discarded here.
            if (!result2.EndInvokeCalled)
            {
                try
                {
                    asyncDelegate.EndInvoke(result);
                }
                catch {}
            }
        }

        protected void OnReceivePayloadComplete(IAsyncResult result)
        {
            AsyncResult result2 = (AsyncResult) result;
            PayloadHandler asyncDelegate = (PayloadHandler) result2.AsyncDelegate;
            if (!result2.EndInvokeCalled)
            {
                try
                {
                    asyncDelegate.EndInvoke(result);
                }
                catch {}
            }
        }

        protected void OnEventHandlerComplete(IAsyncResult result)
        {
            AsyncResult result2 = (AsyncResult) result;
            EventHandler asyncDelegate = (EventHandler) result2.AsyncDelegate;
            if (!result2.EndInvokeCalled)
            {
                try
                {
                    asyncDelegate.EndInvoke(result);
                }
                catch {}
            }
        }
    }
}

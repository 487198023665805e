namespace Chipmunk.Plugins.TCPClient {

    using System;
    using System.Text;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Provides a base TCP/IP Client to use with any TCP/IP Server Implementation.
    /// </summary>
    public class ChipmunkClient : IDisposable {
        
        // Internal Fields
        private string ipAddress = String.Empty;
        private string hostName = String.Empty;
        private byte[] buffer;
        private TcpClient client;
        private int port;
        private int transactTimeout = 1000;
        private int receiveBufferSize = 8192;
        private bool raiseReceive = true;
        private bool disposed;
        private ManualResetEvent eventNotifier;
        private Encoding encoding;
        /// <summary>
        /// These two fields are held per connection, one pair for each ChipmunkClient instance.
        /// TransactSend sets them, and OnEndRead reads and clears them.
        /// </summary>
        private string transactString = String.Empty;
        private bool transaction;
        private ChipmunkClientEventHandler clientConnect;
        private ChipmunkClientEventHandler clientConnectFail;
        private ChipmunkClientEventHandler clientDisconnect;
        private ChipmunkClientEventHandler clientDisconnectFail;
        private ChipmunkClientReceiveHandler clientReceive;

        public event ChipmunkClientEventHandler ClientConnect {
            // Synchronized locks on this instance, so concurrent subscribers do not lose each
            // other's handlers.
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { this.clientConnect += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { this.clientConnect -= value; }
        }
        public event ChipmunkClientEventHandler ClientConnectFail {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { this.clientConnectFail += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { this.clientConnectFail -= value; }
        }
        public event ChipmunkClientEventHandler ClientDisconnect {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { this.clientDisconnect += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { this.clientDisconnect -= value; }
        }
        public event ChipmunkClientEventHandler ClientDisconnectFail {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { this.clientDisconnectFail += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { this.clientDisconnectFail -= value; }
        }
        public event ChipmunkClientReceiveHandler ClientReceive {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { this.clientReceive += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { this.clientReceive -= value; }
        }

        /// <summary>
        /// Creates an instance of a Chipmunk Client.
        /// </summary>
        public ChipmunkClient() {
            // A single read delivers at most this many bytes, 8192 by default.
            buffer = new byte[receiveBufferSize];
            client = new TcpClient();
            eventNotifier = new ManualResetEvent(false);
            // This is paired with Program.UnwireEvents in Dispose.
            Program.WireUpEvents(this);
        }

        /// <summary>
        /// Gets or sets the Encoding used for sending and receiving all messages.
        /// </summary>
        public Encoding Encoding {
            get { return this.encoding; }
            set { this.encoding = value; }
        }

        /// <summary>
        /// Gets or sets an integer representing the time in milliseconds that the Client will wait on a response via TransactSend.
        /// </summary>
        public int TransactTimeout {
            get { return this.transactTimeout; }
            set { this.transactTimeout = value; }
        }

        /// <summary>
        /// Gets or sets an integer representing the size of the receive buffer in bytes.
        /// </summary>
        public int ReceiveBufferSize {
            get { return this.receiveBufferSize; }
            set {
                this.receiveBufferSize = value;
                if (client != null) {
                    // If the socket rejects the size, the value falls back to 8192. The local
                    // buffer is then sized to match whatever value was kept, by the read loop
                    // while connected.
                    try { client.ReceiveBufferSize = this.receiveBufferSize; }
                    catch { this.receiveBufferSize = 8192; }
                }
                if (buffer.Length != this.receiveBufferSize && !this.Connected) {
                    // The lock is taken on the array being replaced, not on the new one.
                    lock (buffer) { buffer = new byte[this.receiveBufferSize]; }
                }
            }
        }

        /// <summary>
        /// Gets a boolean that indicates whether a Client is connected to a Server.
        /// </summary>
        public bool Connected {
            get {
                if (client == null || client.Connected == false) { return false; }
                return true;
            }
        }

        /// <summary>
        /// Gets the IP Address of the remote endpoint.
        /// </summary>
        public string Address {
            get {
                // The address is cached. After the first successful lookup it is returned without
                // asking the socket again. An empty value means it could not be read.
                if (this.ipAddress == String.Empty) {
                    try {
                        IPEndPoint endPoint = (IPEndPoint) client.Client.RemoteEndPoint;
                        if (endPoint != null) { this.ipAddress = endPoint.Address.ToString(); }
                    }
                    catch (ObjectDisposedException) { this.ipAddress = String.Empty; }
                    catch (SocketException) { this.ipAddress = String.Empty; }
                }
                return this.ipAddress;
            }
        }

        /// <summary>
        /// Gets the Host Name of the Server, when connected by name.
        /// </summary>
        public string HostName {
            get { return this.hostName; }
        }

        /// <summary>
        /// Gets the port of the remote endpoint.
        /// </summary>
        public int Port {
            get {
                // The port is cached like Address. A value of 0 means it is not known.
                if (this.port == 0) {
                    try {
                        IPEndPoint endPoint = (IPEndPoint) client.Client.RemoteEndPoint;
                        if (endPoint != null) { this.port = endPoint.Port; }
                    }
                    catch (ObjectDisposedException) { this.port = 0; }
                    catch (SocketException) { this.port = 0; }
                }
                return this.port;
            }
        }

        /// <summary>
        /// Gets or sets a boolean flag related to raising the ClientReceive event.
        /// </summary>
        public bool RaiseOnTCPClientReceive {
            get { return this.raiseReceive; }
            set { this.raiseReceive = value; }
        }

        /// <summary>
        /// Connects the client to the Server using an IP Address and Port.
        /// </summary>
        /// <param name="ipAddress">The IP Address of the Server.</param>
        /// <param name="port">An Integer representing the Server port.</param>
        public bool Connect(string ipAddress, int port) {
            try {
                UriHostNameType type = Uri.CheckHostName(ipAddress);
                // Basic and Unknown names are rejected before the socket is touched.
                if (type == UriHostNameType.Unknown || type == UriHostNameType.Basic) {
                    if (this.clientConnectFail != null) {
                        var e = new ChipmunkClientEventArgs(ipAddress, port);
                        e.Message = "Unknown/Invalid Host Name Type";
                        this.clientConnectFail(this, e);
                    }
                    return false;
                }
                if (this.client == null) { this.client = new TcpClient(); }
                bool wasConnected = this.client.Connected;
                if (!this.client.Connected) {
                    if (type == UriHostNameType.IPv4 || type == UriHostNameType.IPv6) {
                        // Literal addresses are parsed directly, so no DNS lookup is made.
                        // HostName stays as it was.
                        this.client.Connect(IPAddress.Parse(ipAddress), port);
                    }
                    else if (type == UriHostNameType.Dns) {
                        // HostName is recorded only for DNS names.
                        this.hostName = ipAddress;
                        this.client.Connect(ipAddress, port);
                    }
                }
                if (!wasConnected) {
                    NetworkStream stream = client.GetStream();
                    stream.BeginRead(buffer, 0, buffer.Length, OnEndRead, stream);
                }
                // An exception thrown by a ClientConnect handler falls into the catch below. It is
                // reported as a connect failure and Connect returns false.
                if (this.clientConnect != null) {
                    // The address comes from the socket's remote endpoint after connecting. The
                    // port is the argument passed in.
                    var e = new ChipmunkClientEventArgs(Address, port);
                    e.HostName = this.HostName;
                    this.clientConnect(this, e);
                }
                return true;
            }
            catch (Exception ex) {
                if (this.clientConnectFail != null) {
                    var e = new ChipmunkClientEventArgs(ipAddress, port, ex.Message);
                    e.HostName = this.HostName;
                    this.clientConnectFail(this, e);
                }
                return false;
            }
        }

        /// <summary>
        /// Connects the client to the Server using an IP Address and Port asynchronously.
        /// </summary>
        /// <param name="ipAddress">The IP Address of the Server.</param>
        /// <param name="port">An Integer representing the Server port.</param>
        public void BeginConnect(string ipAddress, int port) {
            try {
                UriHostNameType type = Uri.CheckHostName(ipAddress);
                // There is no return here. The type matches none of the branches below, so no
                // connection is attempted after the failure event.
                if (type == UriHostNameType.Unknown || type == UriHostNameType.Basic) {
                    if (this.clientConnectFail != null) {
                        var e = new ChipmunkClientEventArgs(ipAddress, port);
                        e.Message = "Unknown/Invalid Host Name Type";
                        this.clientConnectFail(this, e);
                    }
                }
                if (this.client == null) { this.client = new TcpClient(); }
                if (!this.client.Connected) {
                    if (type == UriHostNameType.IPv4 || type == UriHostNameType.IPv6) {
                        this.client.BeginConnect(IPAddress.Parse(ipAddress), port, OnEndConnect, null);
                    }
                    else if (type == UriHostNameType.Dns) {
                        this.hostName = ipAddress;
                        this.client.BeginConnect(ipAddress, port, OnEndConnect, null);
                    }
                }
            }
            catch (Exception ex) {
                if (this.clientConnectFail != null) {
                    var e = new ChipmunkClientEventArgs(ipAddress, port);
                    e.HostName = this.HostName;
                    e.Message = ex.Message;
                    this.clientConnectFail(this, e);
                }
            }
        }

        /// <summary>
        /// Disconnects the Client from the Server.
        /// </summary>
        public void Disconnect() {
            if (this.client != null && this.client.Connected) {
                // Address and Port are captured before closing. Once the socket is disposed,
                // RemoteEndPoint throws and they would come back as empty and 0.
                String ipAddress = this.Address;
                int port = this.Port;
                try {
                    NetworkStream stream = this.client.GetStream();
                    // The stream is closed before the client that owns it.
                    stream.Close();
                    this.client.Close();
                    this.ipAddress = String.Empty;
                    this.port = 0;
                    // A closed TcpClient cannot connect again, so Connect makes a new one.
                    this.client = null;
                    if (this.clientDisconnect != null) {
                        var e = new ChipmunkClientEventArgs(ipAddress, port);
                        e.HostName = this.HostName;
                        this.clientDisconnect(this, e);
                    }
                }
                catch (Exception ex) {
                    if (this.clientDisconnectFail != null) {
                        var e = new ChipmunkClientEventArgs(ipAddress, port, ex.Message);
                        e.HostName = this.HostName;
                        this.clientDisconnectFail(this, e);
                    }
                }
            }
        }

        /// <summary>
        /// Sends a string value to the Server.
        /// </summary>
        /// <param name="text">A string of text to send to the Server.</param>
        public void Send(string text) {
            if (client == null || client.Connected == false) { return; }
            try {
                // Binary treats the text as hex digits. If the text yields no bytes, nothing is
                // sent.
                if (this.Encoding == Chipmunk.Plugins.TCPClient.Encoding.Binary) {
                    byte[] data = Utility.GetBytesFromHexString(text);
                    if (data.Length > 0) { this.Send(data); }
                }
                else {
                    byte[] data = Utility.GetEncoding(this.encoding).GetBytes(text);
                    this.Send(data);
                }
            }
            catch { this.Disconnect(); }
        }

        /// <summary>
        /// Sends data and waits for a response from the server.
        /// </summary>
        /// <param name="text">A string of text to send to the Server.</param>
        /// <returns>The expected response for the string passed.</returns>
        public string TransactSend(string text) {
            // The reply slot is cleared, the flag is raised and the event is reset before sending.
            // A reply that arrives straight after the write is then captured and not lost.
            transactString = String.Empty;
            transaction = true;
            this.eventNotifier.Reset();
            this.Send(text);
            // Blocks the caller for up to TransactTimeout milliseconds, 1000 by default. It
            // returns early when OnEndRead sets the event.
            if (this.eventNotifier.WaitOne(this.TransactTimeout, false)) {  
                return transactString;
            }
            // On timeout the flag is cleared so a late reply is not stored. The caller gets
            // String.Empty.
            transaction = false;
            return String.Empty;
        }

        // Internal Methods
        private void Send(byte[] bytes) {
            // Any write failure ends in Disconnect, which raises ClientDisconnect or
            // ClientDisconnectFail.
            if (client == null || client.Connected == false) { return; }
            try {
                NetworkStream stream = client.GetStream();
                stream.Write(bytes, 0, bytes.Length);
            }
            catch { this.Disconnect(); }
        }
        
        /// <summary>
        /// This runs on a thread-pool thread when the connect attempt ends. Handler exceptions are
        /// logged so they do not escape the callback.
        /// </summary>
        private void OnEndConnect(IAsyncResult result) {
            try {
                client.EndConnect(result);
                NetworkStream stream = client.GetStream();
                stream.BeginRead(buffer, 0, buffer.Length, OnEndRead, stream);
                if (this.clientConnect != null) {
                    var e = new ChipmunkClientEventArgs(this.Address, this.Port);
                    e.HostName = this.HostName;
                    try { this.clientConnect(this, e); }
                    catch (Exception ex) { Program.SendLogEntry(ex); }
                }
            }
            catch (Exception ex) {
                if (this.clientConnectFail != null) {
                    var e = new ChipmunkClientEventArgs(this.Address, this.Port);
                    e.HostName = this.HostName;
                    e.Message = ex.Message;
                    try { this.clientConnectFail(this, e); }
                    catch (Exception ex1) { Program.SendLogEntry(ex1); }
                }
            }
        }

        private void OnEndRead(IAsyncResult result) {
            int bytesRead = 0;
            NetworkStream stream = null;
            try {
                // If the client was closed or nulled, the loop stops without raising any event. So
                // does a read left from an earlier connection, which must not end the current one.
                stream = (NetworkStream) result.AsyncState;
                if (client != null && client.Connected && stream == client.GetStream()) {
                    bytesRead = stream.EndRead(result);
                    // A zero-byte read means the server closed the connection, so the read loop
                    // ends here.
                    if (bytesRead == 0) {
                        this.Disconnect();
                        return;
                    }
                }
                else { return; }
            }
            catch {
                this.Disconnect();
                return;
            }
            if (bytesRead > 0) {
                if (this.clientReceive != null) {
                    var e = new ChipmunkClientReceiveArgs(this.Address, this.Port);
                    e.HostName = this.HostName;
                    e.Bytes = new byte[bytesRead];
                    e.Encoding = this.Encoding;
                    // The handler gets its own copy because the shared buffer is refilled by the
                    // next BeginRead.
                    Buffer.BlockCopy(buffer, 0, e.Bytes, 0, bytesRead);
                    try { this.clientReceive(this, e); }
                    catch (Exception ex) { Program.SendLogEntry(ex); }
                }
                // Only the first read completed after the flag is set becomes the reply. With an
                // 8192-byte buffer, a 10000-byte reply yields its first 8192 bytes here, and the
                // rest arrives only through ClientReceive.
                if (transaction) {
                    if (encoding == Chipmunk.Plugins.TCPClient.Encoding.Binary) { transactString = Utility.ConvertBytesToHexString(buffer, 0, bytesRead); }
                    else { transactString = Utility.GetEncoding(encoding).GetString(buffer, 0, bytesRead); }
                    transaction = false;
                    this.eventNotifier.Set();
                }

                // The next read is started only after the handlers and the transaction copy have
                // finished with the buffer. This keeps one read outstanding at a time.
                if (buffer.Length != this.receiveBufferSize) { buffer = new byte[this.receiveBufferSize]; }
                try { stream.BeginRead(buffer, 0, buffer.Length, OnEndRead, stream); }
                catch { this.Disconnect(); }
            }
        }

        private void Dispose(Boolean disposing) {
            if (!this.disposed) {
                // Disconnect runs while the client is still set, since it needs the client to
                // close the stream.
                if (disposing && client != null) {
                    this.Disconnect();
                    Program.UnwireEvents(this);
                    client = null;
                }
            }
            // This is set even when disposing is false, so a later Dispose(true) does nothing.
            disposed = true;
        }

        /// <summary>
        /// Releases the resources used by the Client.
        /// </summary>
        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

/*
 * Defines the argument types that TCP client events carry, and the plugin's own Encoding enum,
 * which names the encodings received bytes can be decoded with. ChipmunkClientReceiveArgs extends
 * the connection details (address, port, optional host name, message) with the raw bytes and
 * chosen encoding. Its Data property turns those bytes into text through Utility. The handlers in
 * Program read these properties to fill event payloads.
 */
using System;

namespace Chipmunk.Plugins.TCPClient
{

    /// <summary>
    /// Inside this namespace the name Encoding means this enum, so code here must write
    /// System.Text.Encoding in full to reach the framework type; Utility.GetEncoding maps each
    /// member to one.
    /// </summary>
    public enum Encoding
    {
        ASCII = 0,
        ISO28591 = 1,
        UTF8 = 2,
        UTF32 = 3,
        Unicode = 4,
        Binary =5,
        Default=6
    }


    public delegate void ChipmunkClientEventHandler(object sender, ChipmunkClientEventArgs args);
    public delegate void ChipmunkClientReceiveHandler(object sender, ChipmunkClientReceiveArgs args);

    public class ChipmunkClientEventArgs : EventArgs
    {
        private int port;
        private string ipAddress = "0.0.0.0";
        /// <summary>
        /// These defaults stand until a constructor or setter replaces them; Program's handlers add
        /// a Host variable only when HostName differs from string.Empty.
        /// </summary>
        private string hostName = string.Empty;
        private string message = string.Empty;

        internal ChipmunkClientEventArgs(string ipAddress, int port)
        {
            this.ipAddress = ipAddress;
            this.port = port;
        }
        internal ChipmunkClientEventArgs(string ipAddress, int port, string message)
            : this(ipAddress, port)
        {
            this.message = message;
        }

        internal string IPAddress
        {
            get { return ipAddress; }
            set { ipAddress = value; }
        }

        internal string HostName
        {
            get { return hostName; }
            set { hostName = value; }
        }

        internal int Port
        {
            get { return port; }
            set { port = value; }
        }

        internal string Message
        {
            get { return message; }
            set { message = value; }
        }
    }

    public class ChipmunkClientReceiveArgs : ChipmunkClientEventArgs
    {
        private Encoding encoding;
        private byte[] bytes = new byte[0];

        internal ChipmunkClientReceiveArgs(string ipAddress, int port)
            : base(ipAddress, port)
        {
        }
        internal ChipmunkClientReceiveArgs(string ipAddress, int port, string Message)
            : base(ipAddress, port, Message)
        {
        }

        internal byte[] Bytes
        {
            get { return bytes; }
            set { bytes = value; }
        }

        internal string Data
        {
            get
            {
                // An empty array yields an empty string without consulting the encoding. Binary
                // gives uppercase hex with no separators, so bytes 0x41, 0x42 become "4142", while
                // ASCII would give "AB".
                if (bytes.GetLength(0) > 0)
                {
                    if (encoding == Encoding.Binary)
                    {
                        return Utility.ConvertBytesToHexString(bytes);
                    }
                    else
                    {
                        return Utility.GetEncoding(encoding).GetString(bytes);
                    }
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        internal Encoding Encoding
        {
            get { return encoding; }
            set { encoding = value; }
        }
    }
}

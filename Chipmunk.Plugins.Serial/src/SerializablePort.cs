/*
 * Wraps a SerialPort that is set up from a PortSettings object, splits the incoming bytes into
 * messages and passes each message to the host program as events or to a Lua script. Open applies
 * the settings through Initialize and then opens the port. On Mono, a background thread polls the
 * port and calls the same DataReceived handler. OnDataReceived takes the waiting bytes one at a
 * time into OnByteReceived, which collects them in a shared buffer until a fixed count is reached
 * or a terminator sequence matches, and then calls SendEvent. Close, or an Open that fails,
 * disposes the port and clears the reference, so the next access builds a new port with its
 * handlers attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO.Ports;
using System.Xml.Serialization;
using System.Drawing.Design;

using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins.Serial
{
    /// <summary>
    /// XmlSerializer writes only public read/write properties, so of this class only Settings is
    /// written; the port, the buffer and the match counter are private and never written.
    /// </summary>
    [Serializable]
    public class SerializablePort:IDisposable
    {
        /// <summary>
        /// Stays null until the SerialPort getter first runs; after Close or a failed Open it is
        /// null again, and the getter then builds a new port.
        /// </summary>
        SerialPort port;
        PortSettings settings;

        /// <summary>
        /// Holds the bytes of the message that is not yet complete; it is cleared after each
        /// message is sent, on overflow in terminator mode, and by Close.
        /// </summary>
        List<byte> buffer;
        /// <summary>
        /// Number of ReceiveTerminators bytes matched in a row so far, which is also the index of
        /// the next terminator byte expected.
        /// </summary>
        uint found;

        List<byte> Buffer
        {
            get
            {
                if (buffer == null)
                {
                    buffer = new List<byte>();
                }

                return buffer;
            }
            set { buffer = value; }
        }

        /// <summary>
        /// The wrapped SerialPort
        /// </summary>
        internal SerialPort SerialPort
        {
            // The three handlers are attached only to a port created here; a port given through
            // the setter gets none of them.
            get
            {
                if (port == null)
                {
                    port = new SerialPort();
                    port.DataReceived += OnDataReceived;
                    port.ErrorReceived += OnErrorReceived;
                    port.PinChanged += OnPinChanged;
                }
                return port;
            }
            set { port = value; }
        }
        /// <summary>
        /// Returns the state of the port
        /// </summary>
        internal bool IsOpen
        {
            get
            {
                return SerialPort.IsOpen;
            }
        }
        /// <summary>
        /// Get the nested port name
        /// </summary>
        [XmlIgnore]
        public string PortName
        {
            get
            {
                return Settings.PortName;
            }
        }
        [XmlIgnore]
        public string DeviceName
        {
            get
            {
                return Settings.DeviceName;
            }
        }
        /// <summary>
        /// Serial port configuration
        /// </summary>
        public PortSettings Settings
        {
            get
            {
                if (settings == null)
                    settings = new PortSettings();
                return settings;
            }
            set { settings = value; }
        }

        /// <summary>
        /// Raised when the pin state changes for the serial port
        /// </summary>
        void OnPinChanged(object sender, SerialPinChangedEventArgs e)
        {
            // A pin change event is sent only when both EnableEvents and RaisePinChangeEvents are
            // true.
            if (Settings.EnableEvents)
            {
                if (Settings.RaisePinChangeEvents)
                {
                    Payload _p = new Payload(Program.PluginID, "OnPinChanged");
                    _p.Variables.Add(new Variable("Port", Settings.PortName));
                    _p.Variables.Add(new Variable("SerialPinChange", e.EventType.ToString()));

                    Program.SendEvent(_p);
                }
            }
        }
        /// <summary>
        /// Raised when an error is received
        /// </summary>
        void OnErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            // A SerialError value that no case covers leaves err empty, so only the title names
            // the error type.
            string err = string.Empty;
            switch (e.EventType)
            { 
                case SerialError.Frame: err = "The hardware detected a framing error."; break;
                case SerialError.Overrun: err = "A character-buffer overrun has occurred. The next character is lost."; break;
                case SerialError.RXOver: err = "An input buffer overflow has occurred. There is either no room in the input buffer, or a character was received after the end-of-file (EOF) character."; break;
                case SerialError.RXParity: err = "The hardware detected a parity error.The application tried to transmit a character, but the output buffer was full."; break;
                case SerialError.TXFull: err = "The application tried to transmit a character, but the output buffer was full."; break;
            }

            // Port errors are logged as Critical even when EnableEvents is false.
            Program.SendLogEntry(err, string.Format("{0} {1} Error", Settings.PortName, e.EventType), Chipmunk.Common.LogEntryType.Critical);
        }

        /// <summary>
        /// Adds the byte to the buffer and checks the received conditions
        /// </summary>
        void OnByteReceived(byte b)
        {           
            // A positive LineLength takes precedence, and ReceiveTerminators is then ignored
            // completely.
            if (Settings.LineLength > 0)
            {
                if (Settings.BinToHex)
                {
                    // Raw mode counts bytes: with LineLength 4, the fourth byte arrives while
                    // Count is 3, is added, and the four bytes go out as one hex string.
                    if (Buffer.Count == (Settings.LineLength - 1))
                    {
                        Buffer.Add(b);
                        SendEvent(Utility.ConvertBytesToHexString(Buffer.ToArray()));
                        Buffer.Clear();
                    }
                    else
                    {
                        Buffer.Add(b);
                    }
                }
                else
                {
                    //a character is not necessarily one byte (in which case a receive
                    //count could be compared with the receive length.
                    if (Buffer.Count < SerialPort.ReadBufferSize)
                    {
                        Buffer.Add(b);
                        // The whole buffer is decoded again for every byte, so a multi-byte
                        // character is counted only once all its bytes are present. With UTF8 and
                        // LineLength 2, the bytes C3 A9 41 give 0 chars, then 1, then 2.
                        if (SerialPort.Encoding.GetDecoder().GetCharCount(Buffer.ToArray(), 0, Buffer.Count, false) == Settings.LineLength)
                        {
                            // The complete buffer is decoded into the string that is sent, so a
                            // message always ends on a whole character.
                            string s = SerialPort.Encoding.GetString(Buffer.ToArray());
                            SendEvent(s);
                            Buffer.Clear();
                        }
                    }
                }
            }

            //ReceiveTerminators length 0 is valid but pointless
            else if (Settings.ReceiveTerminators.Length > 0)
            {
                // When the buffer is full, the partial message is dropped and matching starts
                // over, so a stream that never sends a terminator stays within ReadBufferSize
                // bytes.
                if (Buffer.Count >= SerialPort.ReadBufferSize)
                {
                    Buffer.Clear();
                    found = 0;
                }
                if (Buffer.Count < SerialPort.ReadBufferSize)
                {
                    Buffer.Add(b);
                    // Terminators 0D 0A with input 41 42 0D 0A: found becomes 1 at 0D and 2 at 0A,
                    // which equals the length, so "AB" is sent; any byte that does not match sets
                    // found back to 0.
                    if (b == Settings.ReceiveTerminators[found])
                    {
                        if (++found == Settings.ReceiveTerminators.Length)
                        {
                            if (Settings.BinToHex)
                            {
                                // The count excludes the trailing terminator bytes, so the event
                                // carries only the message body.
                                SendEvent(Utility.ConvertBytesToHexString(Buffer.ToArray(), 0, Buffer.Count - Settings.ReceiveTerminators.Length));
                            }
                            else
                            {
                                string s = SerialPort.Encoding.GetString(Buffer.ToArray(), 0, Buffer.Count - Settings.ReceiveTerminators.Length);
                                SendEvent(s);
                            }
                            Buffer.Clear();
                            found = 0;
                        }
                    }
                    else
                    {
                        found = 0;
                    }
                }
            }
        }
        /// <summary>
        /// Called by the port's own event and by PollDataReceived, which passes null for e; neither
        /// sender nor e is used.
        /// </summary>
        void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            if (Settings.EnableEvents)
            {
                try
                {
                    // The loop reads until no bytes are waiting. An exception ends the loop and is
                    // logged rather than rethrown, so the calling thread or the poll loop keeps
                    // running.
                    while (SerialPort.BytesToRead > 0)
                    {
                        OnByteReceived((byte)(SerialPort.ReadByte()));
                    }
                }
                catch (Exception ex)
                {
                    Program.SendLogEntry(ex.ToString(), string.Format("{0} Read Error", Settings.PortName), Chipmunk.Common.LogEntryType.Error);
                }
            }
            else
            {
                try
                {
                    // With events disabled, incoming data is discarded so it does not build up in
                    // the driver's buffer.
                    SerialPort.DiscardInBuffer();
                }
                catch (Exception ex)
                {
                    Program.SendLogEntry(ex.ToString(), string.Format("{0} Discard Buffer", Settings.PortName), Chipmunk.Common.LogEntryType.Error);
                }
            }
        }

        /// <summary>
        /// Calls the DataReceived handler every 50 ms until the polled port is closed or replaced.
        /// </summary>
        void PollDataReceived(object polled)
        {
            // Compares against the field rather than the property, so the loop cannot create a new
            // port; it ends once Close or a failed Open sets port to null, or once the port
            // closes.
            while (polled == port && ((SerialPort)polled).IsOpen)
            {
                OnDataReceived(polled, null);
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Opens the native port
        /// </summary>
        internal void Open()
        {
            try
            {
                // Returns early for a port that is already open, so Initialize never changes
                // settings on an open port.
                if (SerialPort.IsOpen) return;
                Initialize();
                SerialPort.Open();
                // Mono's SerialPort never raises DataReceived: there a poll hands the waiting
                // bytes to the same handler while this port stays open.
                if (Type.GetType("Mono.Runtime") != null)
                {
                    Thread poll = new Thread(new ParameterizedThreadStart(PollDataReceived));
                    poll.IsBackground = true;
                    // Passes the current instance so the thread can tell later whether that
                    // instance has been replaced.
                    poll.Start(SerialPort);
                }
                // Connected becomes true only after Open has succeeded and any poll thread has
                // started.
                Settings.Connected = true;
                Program.SendLogEntry(string.Format("{0} opened normally.", Settings.PortName), string.Format("{0} Opened", Settings.PortName), Chipmunk.Common.LogEntryType.Information);
            }
            catch (Exception ex)
            {
                // The port that failed is disposed and the reference cleared, so the next attempt
                // starts with a new port; the error is logged and then rethrown to the caller.
                SerialPort.Dispose();
                SerialPort = null;
                Program.SendLogEntry(ex.ToString(), string.Format("{0} Open Failure", Settings.PortName), Chipmunk.Common.LogEntryType.Error);
                throw ex;
            }
        }
        /// <summary>
        /// Closes the SerialPort
        /// </summary>
        internal void Close()
        {
            try
            {
                // Buffer and found are reset together, so leftover bytes or a partial terminator
                // match cannot carry over into the next session.
                SerialPort.Dispose();
                SerialPort = null;
                Settings.Connected = false;
                Buffer.Clear();
                found = 0;
                Program.SendLogEntry(string.Format("{0} closed normally.", Settings.PortName), string.Format("{0} Closed", Settings.PortName), Chipmunk.Common.LogEntryType.Information);
            }
            catch (Exception ex)
            {
                Program.SendLogEntry(ex.ToString(), string.Format("{0} Close Failure", Settings.PortName), Chipmunk.Common.LogEntryType.Error);
                throw ex;
            }
        }

        /// <summary>
        /// Initializes the SerialPort
        /// </summary>
        internal void Initialize()
        {
            // Copies every setting onto the port; Open calls it only while the port is closed.
            SerialPort.BaudRate = Settings.BaudRate;
            SerialPort.DataBits = Settings.DataBits;
            // DiscardNull and ReceivedBytesThreshold are set only away from their defaults (off, 1):
            // Mono's SerialPort implements neither and throws on any set.
            if (Settings.DiscardNull)
                SerialPort.DiscardNull = true;
            SerialPort.DtrEnable = Settings.DtrEnable;

            // Here Encoding means the enum at the end of this file, which is why the library
            // encodings are fully qualified; a value with no case leaves the port's current
            // encoding unchanged.
            switch (Settings.Encoding)
            {
                case Encoding.ASCII: SerialPort.Encoding = System.Text.Encoding.ASCII; break;
                case Encoding.UTF8: SerialPort.Encoding = System.Text.Encoding.UTF8; break;
                case Encoding.UTF32: SerialPort.Encoding = System.Text.Encoding.UTF32; break;
                case Encoding.Unicode: SerialPort.Encoding = System.Text.Encoding.Unicode; break;
                case Encoding.Default: SerialPort.Encoding = System.Text.Encoding.Default; break;
                case Encoding.ISO28591: SerialPort.Encoding = System.Text.Encoding.GetEncoding(28591); break;
            }

            SerialPort.Handshake = Settings.Handshake;
            SerialPort.Parity = Settings.Parity;
            SerialPort.PortName = Settings.PortName;
            // This size also limits Buffer in OnByteReceived.
            SerialPort.ReadBufferSize = Settings.ReadBufferSize;              
            SerialPort.ReadTimeout = Settings.ReadTimeout;
            if (Settings.ReceivedBytesThreshold != 1)
                SerialPort.ReceivedBytesThreshold = Settings.ReceivedBytesThreshold;
            SerialPort.RtsEnable = Settings.RtsEnable;
            SerialPort.StopBits = Settings.StopBits;
            SerialPort.WriteBufferSize = Settings.WriteBufferSize;
            SerialPort.WriteTimeout = Settings.WriteTimeout;
        }

        /// <summary>
        /// A null string is ignored. Otherwise a payload named after DeviceName, holding the data
        /// and the port, is either sent or turned into Lua and put in front of LuaScript for the
        /// scripting host. A second payload, named after the data itself, is always sent.
        /// </summary>
        void SendEvent(string serialData)
        {
            if (serialData != null)
            {
                Payload p = new Payload(Program.PluginID, Settings.DeviceName);
                p.Variables.Add(new Variable("SerialString", serialData));
                p.Variables.Add(new Variable("Port", Settings.PortName));
                if (Settings.EnableScripting)
                    Program.IScriptingHost.DoString(p.ToLuaString() + Settings.LuaScript);
                else
                    Program.SendEvent(p);

                //also sent an event natively
                Payload p1 = new Payload(Program.PluginID, serialData);
                p1.Variables.Add(new Variable("Port", Settings.PortName));
                Program.SendEvent(p1);
            }
        }

        /// <summary>
        /// Disposes the port through the property; unlike Close, it leaves Settings.Connected and
        /// the buffer unchanged.
        /// </summary>
        public void Dispose()
        {
            SerialPort.Dispose();
        }
    }

    /// <summary>
    /// Encoding choices stored in PortSettings; Initialize maps each one to a System.Text.Encoding,
    /// with ISO28591 mapped to code page 28591.
    /// </summary>
    public enum Encoding
    { 
        ASCII = 0,
        ISO28591 = 1,
        UTF8 =2,
        UTF32 = 3,
        Unicode = 4,
        Default = 5
    }
}

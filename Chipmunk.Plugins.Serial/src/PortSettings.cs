/*
 * Holds the serializable configuration of one serial port, with defaults of 9600 baud, 8 data
 * bits, one stop bit, a 500 ms read timeout and a receive terminator of the single byte 10. Most
 * properties store and return a field unchanged. The exceptions keep invariants that other code
 * relies on: the receive terminators are never empty, the transmit terminators are never null, the
 * read timeout stays within 0 to 5000, and RtsEnable reads false while RTS handshaking is
 * selected.
 */
using System;
using System.IO.Ports;
using System.Text;
namespace Chipmunk.Plugins.Serial
{
    [Serializable]
    public class PortSettings
    {
        /// <summary>
        /// String fields start empty rather than null, so callers can compare them without null
        /// checks.
        /// </summary>
        private string portName = string.Empty;
        private string deviceName = string.Empty;
        private string deviceDescription = string.Empty;
        private string luaScript = string.Empty;
        private int lineLength;
        private byte[] txTerminators = new byte[0];
        /// <summary>
        /// Same single-byte default that the ReceiveTerminators setter restores for null or empty
        /// input.
        /// </summary>
        private byte[] rxTerminators = new byte[] {10};
        private int baudRate = 9600;
        private int dataBits = 8;
        /// <summary>
        /// Default lies inside the 0 to 5000 range that the ReadTimeout setter accepts.
        /// </summary>
        private int readTimeout = 500;
        private int receivedBytesThreshold = 1;
        private int readBufferSize = 4096;
        private int writeBufferSize = 2048;
        /// <summary>
        /// -1 is the value System.IO.Ports.SerialPort uses for an infinite timeout.
        /// </summary>
        private int writeTimeout = -1;
        /// <summary>
        /// Zero means Program.Transmit does not sleep after a write.
        /// </summary>
        private int intraCommandDelay;
        private bool enableScripting;
        private bool connected;
        private bool hexToBin;
        private bool binToHex;
        /// <summary>
        /// True by default, so failures in Program.OpenPorts and CloseAllPorts are dropped without
        /// a message box unless a user turns this off.
        /// </summary>
        private bool suppressErrors = true;
        private bool enableEvents;
        private bool discardNull;
        private bool dtrEnable;
        private bool rtsEnable;
        private bool raisePinChangeEvents;
        /// <summary>
        /// Enum defaults give Handshake.None and Parity.None until set.
        /// </summary>
        private Handshake handshake;
        private Parity parity;
        private StopBits stopBits = StopBits.One;
        /// <summary>
        /// Null until assigned; Program.Transmit encodes with SerialPort.Encoding, not with this
        /// value.
        /// </summary>
        private Encoding encoding;

        public string PortName
        {
            get { return portName; }
            set { portName = value; }
        }
        public string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; }
        }
        public string DeviceDescription
        {
            get { return deviceDescription; }
            set { deviceDescription = value; }
        }
        public int LineLength
        {
            get { return lineLength; }
            set { lineLength = value; }
        }
        public string LuaScript
        {
            get { return luaScript; }
            set { luaScript = value; }
        }
        public bool EnableScripting
        {
            get { return enableScripting; }
            set { enableScripting = value; }
        }
        public bool Connected
        {
            get { return connected; }
            set { connected = value; }
        }
        public bool HexToBin
        {
            get { return hexToBin; }
            set { hexToBin = value; }
        }
        public bool BinToHex
        {
            get { return binToHex; }
            set { binToHex = value; }
        }
        public bool SuppressErrors
        {
            get { return suppressErrors; }
            set { suppressErrors = value; }
        }
        public bool EnableEvents
        {
            get { return enableEvents; }
            set { enableEvents = value; }
        }
        public int IntraCommandDelay
        {
            get { return intraCommandDelay; }
            set { intraCommandDelay = value; }
        }
        public Encoding Encoding
        {
            get { return encoding; }
            set { encoding = value; }
        }
        public int BaudRate
        {
            get { return baudRate; }
            set { baudRate = value; }
        }
        public int DataBits
        {
            get { return dataBits; }
            set { dataBits = value; }
        }
        public bool DiscardNull
        {
            get { return discardNull; }
            set { discardNull = value; }
        }
        public bool DtrEnable
        {
            get { return dtrEnable; }
            set { dtrEnable = value; }
        }
        public Handshake Handshake 
        {
            get { return handshake; }
            set { handshake = value; }
        }
        public byte[] ReceiveTerminators
        {
            get
            {
                return this.rxTerminators;
            }
            set
            {
                // Null or an empty array becomes a new array holding byte 10, so there is always
                // at least one receive terminator. Otherwise the caller's array is stored by
                // reference.
                if (value == null || value.Length == 0)
                    this.rxTerminators = new byte[1] { 10 };
                else
                    this.rxTerminators = value;
            }
        }
        public byte[] TransmitTerminators
        {
            get
            {
                return this.txTerminators;
            }
            set
            {
                // Null becomes an empty array, while an empty array is kept. Program.Transmit
                // calls GetLength(0) on this value and needs it to be non-null.
                if (value == null)
                    this.txTerminators = new byte[0];
                else
                    this.txTerminators = value;
            }
        }
        public Parity Parity 
        {
            get { return parity; }
            set { parity = value; }
        }
        public int ReadTimeout 
        {
            get { return readTimeout; }
            // Values outside 0 to 5000 are ignored without error. Setting 6000 or -1 keeps the
            // previous timeout, so reads can never be set to wait forever.
            set {if(value >=0 && value <=5000)readTimeout = value;}
        }
        public int ReceivedBytesThreshold
        {
            get { return receivedBytesThreshold ; }
            set { receivedBytesThreshold = value; }
        }
        public bool RtsEnable
        {
            // Under RequestToSend or RequestToSendXOnXOff the getter reports false and the setter
            // ignores writes. The stored flag is kept and shows again once Handshake changes, so
            // the result depends on whether Handshake or RtsEnable is assigned first.
            get { return (Handshake == Handshake.RequestToSend || Handshake == Handshake.RequestToSendXOnXOff) ? false: rtsEnable; }
            set { if(Handshake != Handshake.RequestToSend && Handshake != Handshake.RequestToSendXOnXOff)rtsEnable = value; }
        }
        public StopBits StopBits 
        {
            get { return stopBits; }
            set { stopBits = value; }
        }
        public int ReadBufferSize 
        {
            get { return readBufferSize; }
            set { readBufferSize = value;}
        }
        public int WriteBufferSize 
        {
            get { return writeBufferSize; }
            set { writeBufferSize = value;}
        }
        public int WriteTimeout
        {
            get { return writeTimeout; }
            set { writeTimeout = value;}
        }
        public bool RaisePinChangeEvents
        {
            get { return raisePinChangeEvents; }
            set { raisePinChangeEvents = value; }
        }
    }
}

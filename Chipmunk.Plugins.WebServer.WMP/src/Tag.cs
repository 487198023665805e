using System;

namespace Chipmunk.Plugins.WebServer.WMP
{
    /// <summary>
    /// Stores any useful MPEG ID3 tag structure information.
    /// </summary>
    public struct Tag
    {
        /// <summary>
        /// Tag, should only need 3 chars,
        /// but structure needs to be 4-byte aligned.
        /// </summary>
        public String MTag;
        /// <summary>
        /// Payload size in bytes, read big-endian from the frame header; zero means no data is
        /// read.
        /// </summary>
        public Int32 MSize;
        /// <summary> Only 2 bytes used (ie 16 bits) </summary>
        public Int32 MFlag;
        /// <summary> Text if a T* tag, the whole shebang... </summary>
        public String strData;
        /// <summary> Data (special T, A* tags </summary>
        public byte[] MData;
    }
}

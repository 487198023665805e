using System;

namespace Chipmunk
{
    /// <summary>
    /// Represents the method that handles the DownloadProgress event.
    /// </summary>
    /// <param name="sender">The Sender.</param>
    /// <param name="e"><see cref="Chipmunk.DownloadProgressArgs"/>.</param>
    internal delegate void DownloadProgressHandler(object sender, DownloadProgressArgs e);

    /// <summary>
    /// Byte counts are int, so sizes above int.MaxValue cannot be reported. The setters let a
    /// handler change the values after construction.
    /// </summary>
    internal class DownloadProgressArgs : EventArgs
    {
        private int totalBytes;
        private int currentBytes;

        /// <summary>
        /// Initializes a new instance of the <see cref="Chipmunk.DownloadProgressArgs"/> class.
        /// </summary>
        internal DownloadProgressArgs(int totalBytes, int currentBytes) 
        {
            this.totalBytes = totalBytes;
            this.currentBytes = currentBytes;
        }

        internal int TotalBytes
        {
            get { return totalBytes; }
            set { totalBytes = value; }
        }

        internal int CurrentBytes
        {
            get { return currentBytes; }
            set { currentBytes = value; }
        }
    }
}

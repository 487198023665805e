using Chipmunk.CommandTree;
using Chipmunk.Interfaces;
using System;

namespace Chipmunk
{
    /// <summary>
    ///    Class for Database events.  The only thing that is currently passed is an
    ///    IDataProvider.
    /// </summary>
    internal class DataProviderEventArgs : EventArgs
    {
        /// <summary>
        /// This stays null when the parameterless constructor is used, until the setter assigns a
        /// provider.
        /// </summary>
        IDataProvider provider;

        internal DataProviderEventArgs()
        { }
        internal DataProviderEventArgs(IDataProvider provider)
        {
            this.provider = provider;
        }

        internal IDataProvider CommandTreeDataProvider
        {
            get { return this.provider; }
            set { this.provider = value; }
        }
    }
}

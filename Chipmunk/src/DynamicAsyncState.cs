/*
 * Holds a delegate together with the argument array to call it with and an optional error message;
 * all three can be read and replaced through properties after construction.
 */
using System;
using System.Windows.Forms;

namespace Chipmunk
{
    #region DynamicAsyncState Implementation

    internal class DynamicAsyncState 
    {
        internal DynamicAsyncState( Delegate d, object[] args )
        {
            this.d = d;
            this.args = args;
        }

        internal DynamicAsyncState( Delegate d, object[] args, string errorMessage )
            : this( d, args )
        {
            this.errorMessage = errorMessage;
        }

        internal Delegate Delegate
        {
            get { return this.d; }
            set { this.d = value; }
        }

        internal object[] Args
        {
            get { return this.args; }
            set { this.args = value; }
        }

        internal string ErrorMessage
        {
            get { return this.errorMessage; }
            set { this.errorMessage = value; }
        }

        Delegate d;
        object[] args;
        /// <summary>
        /// Starts empty rather than null, so the two-argument constructor still leaves a usable
        /// message string.
        /// </summary>
        string errorMessage = string.Empty;
    }

    #endregion
}

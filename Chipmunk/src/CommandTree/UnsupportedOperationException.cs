using System;

namespace Chipmunk.CommandTree
{
    /// <summary>
    /// Thrown when an operation is not supported by a CommandTree component
    /// </summary>
    public sealed class UnsupportedOperationException : Exception
    {
        private string message;

        public UnsupportedOperationException()
        {
        }

        public UnsupportedOperationException(string message) : base(message)
        {
            this.message = message;
        }

        /// <summary>
        /// With the parameterless constructor the field stays null, so Message returns null rather
        /// than the base default text.
        /// </summary>
        public override string Message
        {
            get { return message; }
        }
    }
}

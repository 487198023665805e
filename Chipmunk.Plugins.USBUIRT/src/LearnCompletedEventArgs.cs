/*
 * Holds the outcome of a learn operation for event handlers: an error, a cancellation flag, the
 * learned code and a caller-supplied state object, all fixed when the object is built.
 */
namespace Chipmunk.Plugins.USBUIRT {
    using System;

    public class LearnCompletedEventArgs : EventArgs {
        private Exception _error;
        private Boolean _cancelled;
        private String _code;
        private Object _userState;

        internal LearnCompletedEventArgs(Exception error, Boolean cancelled, String code, Object userState) {
            this._error = error;
            this._cancelled = cancelled;
            this._code = code;
            this._userState = userState;
        }

        public Exception Error
        {
            get { return _error; }
        }

        public Boolean Cancelled
        {
            get { return _cancelled; }
        }

        public String Code
        {
            get
            {
                // Reading the code of a cancelled learn throws rather than returning a value, so
                // handlers should check Cancelled first.
                if (_cancelled)
                {
                    throw new InvalidOperationException("Learning was cancelled.");
                }

                return _code;
            }
        }

        public Object UserState
        {
            get { return _userState; }
        }
    }
}

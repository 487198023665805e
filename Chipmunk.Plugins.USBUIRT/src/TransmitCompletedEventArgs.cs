namespace Chipmunk.Plugins.USBUIRT
{
	using System;

	/// <summary>
	/// Contains event data for completed IR Transmits
	/// </summary>
	public class TransmitCompletedEventArgs : System.EventArgs
	{
		private Exception _error;
		private object _userState;

		/// <summary>
		/// Both values are stored exactly as given. Nothing checks the error or the user state.
		/// </summary>
		internal TransmitCompletedEventArgs(Exception error, object userState)
		{
			_error = error;
			_userState = userState;
		}

		/// <summary>
		/// Get any exception generated while attemping to transmit an IR Code
		/// </summary>
		public Exception Error 
		{
			get
			{
				return _error;
			}
		}

		/// <summary>
		/// Get user state object
		/// </summary>
		public object UserState 
		{
			get
			{
				return _userState;
			}
		}
	}
}

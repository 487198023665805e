namespace Chipmunk.Plugins.USBUIRT
{
	using System;

	/// <summary>
	/// Contains event data for completed IR Receives
	/// </summary>
	public class ReceivedEventArgs : System.EventArgs
	{
		private string _irCode;

		/// <summary>
		/// The code string is stored as given, with no null or format check.
		/// </summary>
		internal ReceivedEventArgs( string irCode )
		{
			_irCode = irCode;
		}

		/// <summary>
		/// Get received IR code
		/// </summary>
		public string IRCode 
		{
			get
			{
				return _irCode;
			}
		}
	}
}

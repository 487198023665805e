using System;

namespace Chipmunk
{
	/// <summary>
	/// Carries exception messages.
	/// </summary>
	internal class ExceptionEventArgs : EventArgs
	{
		/// <summary>
		/// Exception
		/// </summary>
		private Exception exception;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="exception">Exception</param>
		internal ExceptionEventArgs(Exception exception)
		{
			// The exception is stored as given, with no null check; handlers may replace it
			// afterwards through the setter.
			this.exception = exception;
		}

		/// <summary>
		/// Gets or sets exception.
		/// </summary>
		internal Exception Exception
		{
			get { return this.exception; }
			set { this.exception = value; }
		}
	}
}

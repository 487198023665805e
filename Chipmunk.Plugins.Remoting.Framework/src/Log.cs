using System;

namespace Chipmunk.Plugins.Remoting.Framework
{
	/// <summary>
	/// Delegate to handle the Log events
	/// </summary>
	public delegate void LogErrorHandler(Exception ex);

	/// <summary>
	/// Interal static log class
	/// This class basically implements the logging for the Remote framework
	/// if the LogError event has a handler then any exceptions that don't throw
	/// beyond are routed to this event
	/// </summary>
	internal static class Log
	{
		/// <summary>
		/// Firse when there is an unrectified error inthe remote object
		/// system.
		/// </summary>
		public static event LogErrorHandler Exception;

		/// <summary>
		/// Logs the exception.
		/// </summary>
		/// <param name="ex">Thrown exception.</param>
		public static void LogException(Exception ex)
		{
			//if there is a listener then fire the event;
			if (Exception != null)
				Exception(ex);
		}
	}
}

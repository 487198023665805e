namespace Chipmunk.Plugins.Scheduler {
	using System;
	
	/// <summary>
	/// Exception for SchedulerPlugin
	/// </summary>
	public class SchedulerException : Exception
	{
		/// <summary>
		/// Constructor for SchedulerException
		/// </summary>
		/// <param name="msg">Message describing what error has occured</param>
		public SchedulerException(string msg) : base(msg) 
		{

		}
	}
}

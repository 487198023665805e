/*
 * Carries one log record: the plugin's name and ID, a caption, a description, a time and a
 * LogEntryType. Because it derives from MarshalByRefObject while also marked Serializable, it
 * travels by reference across application domains, and its properties are plain storage with no
 * checks.
 */
using System;
using Chipmunk.Common;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins
{
	/// <summary>
	/// Represents information to add to Chipmunk's log file
	/// </summary>
	[Serializable]
	public class LogEntry : MarshalByRefObject, ILogEntry
	{
		/// <summary>
		/// The string fields start as empty strings, but their setters store null unchanged.
		/// </summary>
		private string pluginName = string.Empty;

		private string description = string.Empty;
		
		private string caption = string.Empty;

		/// <summary>
		/// Stays DateTime.MinValue until set.
		/// </summary>
		private DateTime logEntryTime;
		
		private LogEntryType logEntryType;
		
		private int pluginID;
		


		public string Description
		{
			get
			{
				return this.description;
			}
			set
			{
				this.description = value;
			}
		}


		public DateTime LogEntryTime
		{
			get
			{
				return this.logEntryTime;
			}
			set
			{
				this.logEntryTime = value;
			}
		}

		public LogEntryType LogEntryType
		{
			get
			{
				return this.logEntryType;
			}
			set
			{
				this.logEntryType = value;
			}
		}
		
		public int PluginID 
		{
			get
			{
				return this.pluginID;
			}
			set
			{
				this.pluginID = value;
			}
		}
		
	
		public string PluginName
		{
			get			
			{
				return this.pluginName;
			}
			set 
			{
				this.pluginName = value;
			}
		}
		
		
		public string Caption 
		{
			get
			{
				return this.caption;
			}
			set
			{
				this.caption = value;
			}
		}


		/// <summary>
		/// Initializes a new instance of the LogEntry class
		/// </summary>
		public LogEntry() 
		{
		}
	}
}

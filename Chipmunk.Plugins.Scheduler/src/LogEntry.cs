/*
 * Carries one log record to the host through ILogEntry, with a default for every field so a caller
 * sets only what differs. Program.SendLogEntry fills the caption, description, time, type and
 * identity. Event name, source and image path stay empty, and the category stays "Scheduler".
 */
using System;
using Chipmunk.Plugins.Interfaces;
using Chipmunk.Common;

namespace Chipmunk.Plugins.Scheduler
{
    public class LogEntry : ILogEntry
    {
        /// <summary>
        /// Set when the object is created; SendLogEntry overwrites it with its own timestamp
        /// anyway.
        /// </summary>
        private DateTime logEntryTime = DateTime.Now;
        private string eventName = string.Empty;
        private string eventSource = string.Empty;
        private LogEntryType logEntryType = LogEntryType.Informational;
        /// <summary>
        /// Fixed default category; the code here never changes it.
        /// </summary>
        private string category = "Scheduler";
        private string caption = string.Empty;
        private string description = string.Empty;
        private string imagePath = string.Empty;
        /// <summary>
        /// These defaults copy the plugin's static name and device ID, so an entry is tagged with
        /// this plugin even if the caller never sets them.
        /// </summary>
        private string pluginName = Program.name;
        private int pluginID = Program.deviceID;

        public DateTime LogEntryTime
        {
            get { return logEntryTime; }
            set { logEntryTime = value; }
        }

        public LogEntryType LogEntryType
        {
            get { return logEntryType; }
            set { logEntryType = value; }
        }

        public string Category
        {
            get { return category; }
            set { category = value; }
        }

        public string EventName
        {
            get { return eventName; }
            set { eventName = value; }
        }

        public string EventSource
        {
            get { return eventSource; }
            set { eventSource = value; }
        }

        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public string ImagePath
        {
            get { return imagePath; }
            set { imagePath = value; }
        }

        public string PluginName
        {
            get { return pluginName; }
            set { pluginName = value; }
        }

        public int PluginID
        {
            get { return pluginID; }
            set { pluginID = value; }
        }

    }
}

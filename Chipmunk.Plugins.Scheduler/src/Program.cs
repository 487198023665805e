/*
 * Connects schedules to the plugin host as an event source. LoadSettings reads the saved
 * ScheduleCollection, registers this instance with Scheduler and hooks each schedule's trigger to
 * ScheduleCallback. ScheduleCallback forwards the schedule name to the host as a payload.
 * SaveSettings writes Scheduler.Schedules back under the same "Schedules" key. The learn dialog
 * lets the user pick a schedule name, and while it is open, triggered schedules send nothing.
 * Static fields hold the host and plugin identity, which are shared with LogEntry and
 * SendLogEntry.
 */
using System;
using Chipmunk.Plugins.Interfaces;
using Chipmunk.Common;

namespace Chipmunk.Plugins.Scheduler
{
    /// <summary>
    /// Implements a plugin to act as an interval and occasional scheduler
    /// </summary>
    [Serializable()]
    public class Program : IChipmunkPlugin, IDisposable
    {
        #region plugin's details and service constants
        /// <summary>
        /// Static so SendLogEntry can reach the host; it is set only through the PluginHost
        /// property, so SendLogEntry throws NullReferenceException if it runs before the host
        /// assigns it.
        /// </summary>
        internal static IPluginHost pluginHost = null;
        internal static readonly int deviceID = 5;
        internal static readonly string name = "Time Scheduler";
        internal static readonly Version version = new Version(2, 0, 1, 0);
        #endregion

        /// <summary>
        /// Gate read by ScheduleCallback; it is false only while the learn dialog is open.
        /// </summary>
        private bool enableEvents = true;

        public Program()
        {
        }		
		
		#region IPlugin Members
        
        #region plugin static-like details
        public string Name
        {
            get { return name; }
        }

        public string Author
        {
            get { return "Sample Vendor Inc"; }
        }

        public Version Version
        {
            get { return version; }
        }

        public DateTime Date
        {
            get { return new DateTime(2006, 11, 7); }
        }

        public int DeviceID
        {
            get { return deviceID; }
        }

        public string Description
        {
            get { return "Plugin for scheduling periodic, daily, weekly or monthly events. The minimum interval is 30 seconds. " +
                    "A schedule must have a unique name. One-time schedules are automatically deleted from the list after being run. " +
                    "Schedules are saved and restored on restarting the QuaroTra Controller."; }
        }

        public string Section
        {
            get { return "Chipmunk Extensions"; }
        }
        #endregion

        #region settings dialog methods
        public bool UsesSettingsDialog
        {
            get { return true; }
        }
        
        public void LaunchSettingsDialog()
        {
            using (SettingsDialog dialog = new SettingsDialog())
            {
                dialog.ShowDialog();
            }
        }
        #endregion

        #region learn dialog methods
        public LearnDialog UsesLearnDialog
        {
            get { return LearnDialog.EVENT; }
        }
        
        public IPayload LaunchLearnDialog(IPayload payload)
        {
            // Suppresses events while the user picks a schedule; triggers that fire meanwhile are
            // dropped, not queued.
            enableEvents = false;
            using (LearnEventDialog dialog = new LearnEventDialog())
            {
                // Preselects the previously learned name, which the dialog highlights when it
                // loads.
                if (payload != null && payload.EventString != string.Empty)
                    dialog.ScheduleName = payload.EventString;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    enableEvents = true;
                    // Reset here because returning from inside the using block skips the reset
                    // below; the dialog is still disposed. The device ID and name pair matches the
                    // payload ScheduleCallback sends, so a learned event matches a fired one.
                    return new Payload(DeviceID, dialog.ScheduleName);
                }
            }
            // Cancel or close path: events are re-enabled and null reports that nothing was
            // chosen.
            enableEvents = true;
            return null;
        }
        #endregion

        #region command dialog methods
        public bool UsesCommandDialog
        {
            get { return false; }
        }

        public IPayload LaunchCommandDialog(IPayload payload)
        {
            return null;
        }
        #endregion

        public IPluginHost PluginHost
        {
            get { return pluginHost; }
            set { pluginHost = value; }
        }

        public void Transmit(IPayload payload)
        {
        }
        #endregion

        #region IChipmunkPlugin Members

        public void LoadSettings(IProperties settings)
        {
            // A new empty collection is the default when nothing was saved, so the first load
            // restores no schedules.
            ScheduleCollection schedules = (ScheduleCollection)settings.GetProperty("Schedules", new ScheduleCollection());
            // Assigned before RestoreSchedules runs, so Scheduler already holds this instance when
            // the schedules are added.
            Scheduler.Program = this;
            RestoreSchedules(schedules);
        }

        public void SaveSettings(IProperties settings)
        {
            settings.SetProperty("Schedules", Scheduler.Schedules);
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Empties the shared static collection, so it holds no schedules until LoadSettings
            // runs again.
            Scheduler.Schedules.Clear();
        }

        #endregion

        private void RestoreSchedules(ScheduleCollection schedules)
        {
            if (schedules != null)
            {
                foreach (Schedule schedule in schedules)
                {
                    // The trigger is hooked before AddSchedule, so the schedule already reaches
                    // ScheduleCallback when the scheduler takes it.
                    schedule.OnTrigger += new Invoke(ScheduleCallback);
                    Scheduler.AddSchedule(schedule);
                }
            }
        }

        #region scheduler event methods
        internal void ScheduleCallback(string scheduleName)
        {
            if (enableEvents)
                PluginHost.SendEvent(this, new Payload(DeviceID, scheduleName));
        }
        #endregion

        internal static void SendLogEntry(Exception ex, string caption, LogEntryType logEntryType)
        {
            LogEntry logEntry = new LogEntry();
            logEntry.Caption = caption;
            // ex.ToString() gives the exception type, message and stack trace; ex must not be
            // null.
            logEntry.Description = ex.ToString();
            logEntry.LogEntryTime = DateTime.Now;
            logEntry.LogEntryType = logEntryType;
            logEntry.PluginID = deviceID;
            logEntry.PluginName = name;
            pluginHost.AddLogEntry(logEntry);
        }
    }
}

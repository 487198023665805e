using System;
using System.Collections.Generic;
using System.Threading;
using Chipmunk.Common;

namespace Chipmunk.Plugins.Scheduler
{
	/// <summary>
	/// Holds the live schedules and a one-second timer that fires those that are due: each due
	/// schedule raises its OnTrigger, then a one-time schedule is removed and any other gets its
	/// next invoke time.
	/// </summary>
	internal static class Scheduler
	{
		private static ScheduleCollection schedules = new ScheduleCollection();
		private static Timer timer = new Timer(new TimerCallback(OnTimer), null, 1000, 1000);
		private static object syncRoot = new object();

		/// <summary>
		/// The plugin whose ScheduleCallback new schedules are wired to.
		/// </summary>
		internal static Program Program;

		/// <summary>
		/// Raised after a schedule was added, removed or run.
		/// </summary>
		internal static event SchedulerEventDelegate OnSchedulerEvent;

		internal static ScheduleCollection Schedules
		{
			get { return schedules; }
		}

		/// <summary>
		/// Brings the schedule's times up to date and adds it; a duplicate name throws a
		/// SchedulerException.
		/// </summary>
		internal static void AddSchedule(Schedule schedule)
		{
			lock (syncRoot)
			{
				schedule.AdjustStartTime();
				schedules.Add(schedule);
			}
			RaiseEvent(SchedulerEventType.CREATED, schedule.Name);
		}

		internal static void RemoveSchedule(string name)
		{
			bool removed;
			lock (syncRoot)
			{
				removed = schedules.Remove(name);
			}
			if (removed)
				RaiseEvent(SchedulerEventType.DELETED, name);
		}

		private static void OnTimer(object state)
		{
			List<Schedule> due = new List<Schedule>();
			lock (syncRoot)
			{
				DateTime now = DateTime.Now;
				foreach (Schedule schedule in schedules)
				{
					if (schedule.Active && schedule.NextInvokeTime <= now)
						due.Add(schedule);
				}
				foreach (Schedule schedule in due)
				{
					if (schedule.Type == ScheduleType.ONETIME)
						schedules.Remove(schedule);
					else
						schedule.CalculateNextInvokeTime();
				}
			}
			// Triggers and listeners run outside the lock, so a dialog marshalling to its own
			// thread cannot block a schedule being added there.
			foreach (Schedule schedule in due)
			{
				try
				{
					schedule.Trigger();
					RaiseEvent(schedule.Type == ScheduleType.ONETIME ? SchedulerEventType.DELETED : SchedulerEventType.INVOKED, schedule.Name);
				}
				catch (Exception ex)
				{
					Program.SendLogEntry(ex, "Schedule " + schedule.Name, LogEntryType.Error);
				}
			}
		}

		private static void RaiseEvent(SchedulerEventType type, string name)
		{
			SchedulerEventDelegate handler = OnSchedulerEvent;
			if (handler != null)
				handler(type, name);
		}
	}
}

using System;
using System.Xml;
using System.Xml.Serialization;

namespace Chipmunk.Plugins.Scheduler
{
	/// <summary>
	/// Base of the five schedule types. The public read/write properties are what the
	/// XmlSerializer keeps in the "Schedules" setting; times of day are written as XML durations.
	/// Schedules sort by their next invoke time.
	/// </summary>
	[Serializable]
	public abstract class Schedule : IComparable
	{
		protected DateTime startTime;
		protected DateTime nextTime;
		protected TimeSpan fromTime = TimeSpan.Zero;
		protected TimeSpan toTime = new TimeSpan(23, 59, 59);
		private string name = String.Empty;
		private ScheduleType type;
		private bool active = true;
		private long interval;
		private bool[] enabledDays = new bool[] { true, true, true, true, true, true, true };

		/// <summary>
		/// Raised with the schedule's name when the schedule falls due.
		/// </summary>
		[field: NonSerialized]
		public event Invoke OnTrigger;

		/// <summary>
		/// Constructs a wrapper for serialization.
		/// </summary>
		protected Schedule()
		{
		}

		protected Schedule(String name, DateTime startTime, ScheduleType type)
		{
			this.name = name;
			this.startTime = startTime;
			this.nextTime = startTime;
			this.type = type;
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public ScheduleType Type
		{
			get { return type; }
			set { type = value; }
		}

		public bool Active
		{
			get { return active; }
			set { active = value; }
		}

		public DateTime StartTime
		{
			get { return startTime; }
			set { startTime = value; }
		}

		public DateTime NextInvokeTime
		{
			get { return nextTime; }
			set { nextTime = value; }
		}

		/// <summary>
		/// Start of the daily window (interval schedules), as an XML duration such as "PT8H".
		/// </summary>
		public string FromTime
		{
			get { return XmlConvert.ToString(fromTime); }
			set { fromTime = XmlConvert.ToTimeSpan(value); }
		}

		/// <summary>
		/// End of the daily window (interval schedules), as an XML duration.
		/// </summary>
		public string ToTime
		{
			get { return XmlConvert.ToString(toTime); }
			set { toTime = XmlConvert.ToTimeSpan(value); }
		}

		/// <summary>
		/// Seconds between two runs of an interval schedule.
		/// </summary>
		public virtual long Interval
		{
			get { return interval; }
			set { interval = value; }
		}

		/// <summary>
		/// One flag a weekday, indexed by DayOfWeek (Sunday first).
		/// </summary>
		public virtual bool[] EnabledDays
		{
			get { return enabledDays; }
			set { enabledDays = value; }
		}

		/// <summary>
		/// Moves the next invoke time on after a run.
		/// </summary>
		internal abstract void CalculateNextInvokeTime();

		/// <summary>
		/// Brings the start and next invoke times up to date when the schedule is handed to the
		/// Scheduler.
		/// </summary>
		internal abstract void AdjustStartTime();

		/// <summary>
		/// True when the next invoke time's time of day lies within fromTime..toTime.
		/// </summary>
		protected bool IsInvokeTimeInTimeRange()
		{
			return nextTime.TimeOfDay >= fromTime && nextTime.TimeOfDay <= toTime;
		}

		/// <summary>
		/// True when the weekday of the next invoke time is enabled.
		/// </summary>
		protected bool CanInvokeOnNextWeekDay()
		{
			return EnabledDays[(int)nextTime.DayOfWeek];
		}

		/// <summary>
		/// Raises OnTrigger with the schedule's name.
		/// </summary>
		internal void Trigger()
		{
			Invoke handler = OnTrigger;
			if (handler != null)
				handler(name);
		}

		public int CompareTo(object obj)
		{
			return nextTime.CompareTo(((Schedule)obj).nextTime);
		}
	}
}

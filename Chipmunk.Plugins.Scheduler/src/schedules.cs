using System;

namespace Chipmunk.Plugins.Scheduler
{
	/// <summary>
	/// Defines a OneTime schedule.
	/// </summary>
	[Serializable]
	public class OneTimeSchedule : Schedule
	{
		/// <summary>
		/// Constructs a wrapper for serialization
		/// </summary>
		public OneTimeSchedule()
			: base()
		{
			// The serializer goes through this parameterless constructor, so the schedule type has
			// to be set here instead of being passed to the base.
			this.Type = ScheduleType.ONETIME;
		}

		/// <summary>
		/// Constructs a schedule of type OneTime.
		/// </summary>
		/// <param name="name">Name of the Schedule</param>
		/// <param name="startTime">Date/Time on which the schedule will be invoked for the first time</param>
		public OneTimeSchedule(String name, DateTime startTime)
			: base(name, startTime, ScheduleType.ONETIME)
		{
		}

		/// <summary>
		/// No need of this method as this schedule is not recurring.
		/// </summary>
		internal override void CalculateNextInvokeTime()
		{
			// Nothing to do.
		}

		/// <summary>
		/// No need of this method as this schedule is not recurring.
		/// </summary>
		internal override void AdjustStartTime()
		{
			// Nothing to do.
		}
	}

	/// <summary>
	/// Defines an interval based schedule.
	/// </summary>
	[Serializable]
	public class IntervalSchedule : Schedule
	{
		#region Constructors
		/// <summary>
		/// Constructs a wrapper for serilaization
		/// </summary>
		public IntervalSchedule()
			: base()
		{
			this.Type = ScheduleType.INTERVAL;
		}

		/// <summary>
		/// Defines a schedule of type ScheduleType.INTERVAL.
		/// </summary>
		/// <param name="name">Name of the Schedule</param>
		/// <param name="startTime">Date/Time on which the schedule will be invoked for the first time.</param>
		/// <param name="secs">Interval at which the schedule will be invoked.</param>
		/// <param name="fromTime">Start Time on a particular day</param>
		/// <param name="toTime">End Time on a particular day</param>
		public IntervalSchedule(String name, DateTime startTime, int secs, TimeSpan fromTime, TimeSpan toTime)
			: base(name, startTime, ScheduleType.INTERVAL)
		{
			this.fromTime = fromTime;
			this.toTime = toTime;
			this.Interval = secs;
		}
		#endregion

		#region Implementation

		/// <summary>
		/// An internal function to help calculate the next invoke time of the schedule if it is based out of interval.
		/// </summary>
		internal override void CalculateNextInvokeTime()
		{
			if (this.Active == true)
			{
				// Steps one interval past the last run, then pulls the result into the daily
				// window and onto an enabled weekday.
				this.nextTime = this.nextTime.AddSeconds(Interval);
				this.CalculateNextInvokeTimeInternal();
			}
		}

		/// <summary>
		/// Adjusts the start time of the schedule on scheduler start.
		/// </summary>
		internal override void AdjustStartTime()
		{
			if (this.Active == true)
			{
				// Start dates after today are left alone. Earlier or current dates are moved onto
				// today's grid of interval steps.
				if (this.startTime.Date <= DateTime.Now.Date)
				{
					// Keeps the time of day and replaces the date with today.
					this.startTime = DateTime.Today.Add(this.startTime.TimeOfDay);

					if (this.startTime.CompareTo(DateTime.Now) >= 0)
					{
						// Interval must be positive, or neither loop ends. This branch stops at the
						// earliest step at or after now.
						while (this.startTime.AddSeconds(-Interval).CompareTo(DateTime.Now) >= 0)
						{
							this.startTime = this.startTime.AddSeconds(-Interval);
						}
					}
					else
					{
						// Example: start 09:00, interval 3600 s, now 10:30 gives 09:00, then
						// 10:00, then 11:00.
						while (this.startTime.CompareTo(DateTime.Now) < 0)
						{
							this.startTime = this.startTime.AddSeconds(Interval);
						}
					}
				}
				// The window and weekday rules are applied to the aligned time, and startTime is
				// then made to agree with the result.
				this.nextTime = this.startTime;
				this.CalculateNextInvokeTimeInternal();
				this.startTime = this.nextTime;
			}
			else
				this.nextTime = this.startTime;
		}

		/// <summary>
		/// Calculates the next invoke time for the schedule 
		/// </summary>
		private void CalculateNextInvokeTimeInternal()
		{
			if (this.Active == true)
			{
				// Outside the window, the time moves to fromTime: later today if still before it,
				// otherwise the next day.
				if (IsInvokeTimeInTimeRange() == false)
				{
					if (this.nextTime.TimeOfDay < this.fromTime)
					{
						// Example: fromTime 08:00 and nextTime 06:30 give 5400 s, so nextTime
						// becomes 08:00 the same day.
						double interval = this.fromTime.TotalSeconds - this.nextTime.TimeOfDay.TotalSeconds;
						this.nextTime = this.nextTime.AddSeconds(interval);
					}
					else
					{
						// Past the window, so go to the next midnight and then add fromTime.
						this.nextTime = this.nextTime.Date.AddDays(1);
						this.nextTime = this.nextTime.Add(this.fromTime);
					}
				}
			}

			if (this.Active == true)
			{
				// Moves a whole day at a time, so the time of day found above is kept.
				while (CanInvokeOnNextWeekDay() == false)
				{
					this.nextTime = this.nextTime.AddDays(1);
				}
			}
		}
        #endregion
        #region Properties
        /// <summary>
        /// Gets/sets interval after which the schedule will be invoked.
        /// </summary>
        public override long Interval
        {
            get
            {
                return base.Interval;
            }
            set
            {
                base.Interval = value;
            }
        }


        /// <summary>
        /// Gets/sets enabled days on which the schedule should be invoked.
        /// </summary>
        [System.Xml.Serialization.XmlArray("EnabledDays"),
        System.Xml.Serialization.XmlArrayItem("Day", typeof(bool))]
        public override bool[] EnabledDays
        {
            get
            {
                return base.EnabledDays;
            }
            set
            {
                base.EnabledDays = value;
            }
        }
        #endregion
    }

	/// <summary>
	/// Defines a Daily Schedule.
	/// </summary>
	[Serializable]
	public class DailySchedule : Schedule
	{
		#region Constructors
		/// <summary>
		/// Constructs a wrapper for serialization
		/// </summary>
		public DailySchedule() : base()
		{
			this.Type = ScheduleType.DAILY;
		}

		/// <summary>
		/// Constructs a schedule of type Daily.
		/// </summary>
		/// <param name="name">Name of the Schedule</param>
		/// <param name="startTime">Date/Time on which the schedule will be invoked for the first time.</param>
		public DailySchedule(String name, DateTime startTime)
			: base(name, startTime, ScheduleType.DAILY)
		{
		}
		#endregion

		#region Implementation
		/// <summary>
		/// Calculates the next invoke time for a daily schedule.
		/// </summary>
		internal override void CalculateNextInvokeTime()
		{
			// The one-day step happens even for an inactive schedule. The weekday skipping happens
			// only for an active one.
			this.nextTime = this.nextTime.AddDays(1);

			while (this.Active == true)
			{
				if (CanInvokeOnNextWeekDay() == false)
					this.nextTime = this.nextTime.AddDays(1);
				else
					break;
			}
		}

		/// <summary>
		/// Function to help adjust start tiem of a daily schedule.
		/// </summary>
		internal override void AdjustStartTime()
		{
			// Moves forward a whole day at a time, keeping the time of day. Example: a 09:00 start
			// with now at 10:00 ends at 09:00 tomorrow.
			while (this.startTime < DateTime.Now)
			{
				this.startTime = this.startTime.AddDays(1);
			}

			this.nextTime = this.startTime;

			while (this.Active == true)
			{
				if (CanInvokeOnNextWeekDay() == false)
					this.nextTime = this.nextTime.AddDays(1);
				else
					break;
			}
			// startTime also takes the weekday-adjusted value, so later runs count from an enabled
			// day.
			this.startTime = this.nextTime;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets/sets enabled days on which the schedule should be invoked.
		/// </summary>
		[System.Xml.Serialization.XmlArray("EnabledDays"),
		System.Xml.Serialization.XmlArrayItem("Day", typeof(bool))]
		public override bool[] EnabledDays
		{
			get
			{
				return base.EnabledDays;
			}
			set
			{
				base.EnabledDays = value;
			}
		}
		#endregion
	}

	/// <summary>
	/// Defines a weekly schedule.
	/// </summary>
	[Serializable]
	public class WeeklySchedule : Schedule
	{
		#region Constructors
		/// <summary>
		/// Constructs a wrapper for serialization.
		/// </summary>
		public WeeklySchedule()
			: base()
		{
			this.Type = ScheduleType.WEEKLY;
		}

		/// <summary>
		/// Constructs a schedule of type WEEKLY
		/// </summary>
		/// <param name="name">Name of the schedule</param>
		/// <param name="startTime">Date/Time on which the schedule will be invoked for the first time.</param>
		public WeeklySchedule(String name, DateTime startTime)
			: base(name, startTime, ScheduleType.WEEKLY)
		{
		}
		#endregion

		#region Implementation
		/// <summary>
		/// Calculates the next invoke time for the weekly schedule.
		/// </summary>
		internal override void CalculateNextInvokeTime()
		{
			// Always exactly seven days, so the weekday of the start time is kept. Enabled days
			// are not consulted.
			this.nextTime = this.nextTime.AddDays(7);
		}

		/// <summary>
		/// Adjusts the start time of the weekly schedule.
		/// </summary>
		internal override void AdjustStartTime()
		{
			// Whole weeks only, so the weekday does not change.
			while (startTime < DateTime.Now)
				startTime = startTime.AddDays(7);
			
			nextTime = startTime;
		}
		#endregion
	}

	/// <summary>
	/// Defines a Monthly schedule. 
	/// </summary>
	[Serializable]
	public class MonthlySchedule : Schedule
	{
		#region Constructors
		/// <summary>
		/// Constructs a wrapper for serialization
		/// </summary>
		public MonthlySchedule()
			: base()
		{
			this.Type = ScheduleType.MONTHLY;
		}

		/// <summary>
		/// Constructs a schedule of type Monthly.
		/// </summary>
		/// <param name="name">Name of the Schedule</param>
		/// <param name="startTime">Date/Time on which the schedule will be invoked for the first time.</param>
		public MonthlySchedule(String name, DateTime startTime)
			: base(name, startTime, ScheduleType.MONTHLY)
		{
		}
		#endregion

		#region implementation
		/// <summary>
		/// Calcuates next invoke time for a Monthly schedule.
		/// </summary>
		internal override void CalculateNextInvokeTime()
		{
			// AddMonths clamps to the length of the month. A run on Jan 31 moves to Feb 28 or 29
			// and then stays on that day, because each step starts from the clamped value.
			this.nextTime = this.nextTime.AddMonths(1);
		}

		/// <summary>
		/// Adjusts the start time of the Monthly schedule.
		/// </summary>
		internal override void AdjustStartTime()
		{
			// The same clamping applies here, so a 31st start can end up on an earlier day of the
			// month.
			while (startTime < DateTime.Now)
				startTime = startTime.AddMonths(1);
			
			nextTime = startTime;
		}
		#endregion
	}

}

using System;
using Chipmunk.Plugins.Scheduler;
using Chipmunk.Tests.Helpers;
using Xunit;

namespace Chipmunk.Tests.PluginsIO
{
	using Program = Chipmunk.Plugins.Scheduler.Program;

	public class SchedulerTests
	{
		/// <summary>
		/// Saves the schedules as the "Schedules" setting, lets the plugin restore them as at a start,
		/// and gives the plugin.
		/// </summary>
		private static Program LoadPlugin(TestPluginHost host, TestProperties settings, params Schedule[] schedules)
		{
			ScheduleCollection saved = new ScheduleCollection();
			foreach (Schedule schedule in schedules)
				saved.Add(schedule);
			settings.SetProperty("Schedules", saved);
			Program plugin = new Program();
			plugin.PluginHost = host;
			plugin.LoadSettings(settings);
			return plugin;
		}

		private static ScheduleCollection Saved(Program plugin, TestProperties settings)
		{
			plugin.SaveSettings(settings);
			return (ScheduleCollection)settings.GetProperty("Schedules", new ScheduleCollection());
		}

		[Fact]
		public void RestoredSchedulesOfEachTypeFireTheirEventAndMoveToTheirNextTime()
		{
			TestPluginHost host = new TestPluginHost();
			TestProperties settings = new TestProperties();
			DateTime now = DateTime.Now;
			// More than a second ahead, so that no schedule is already past when it is restored.
			DateTime start = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second).AddSeconds(2);
			Program plugin = LoadPlugin(host, settings,
				new OneTimeSchedule("once", start),
				new IntervalSchedule("every", start, 30, TimeSpan.Zero, new TimeSpan(23, 59, 59)),
				new DailySchedule("daily", start),
				new WeeklySchedule("weekly", start),
				new MonthlySchedule("monthly", start),
				// starts later today, on a grid of 7-minute steps that reaches back past now
				new IntervalSchedule("later", start.AddHours(1), 420, TimeSpan.Zero, new TimeSpan(23, 59, 59)));
			try
			{
				foreach (string name in new string[] { "once", "every", "daily", "weekly", "monthly" })
				{
					Assert.NotNull(host.WaitForEvent(name));
					Assert.Equal(5, host.Events.Find(p => p.EventString == name).DeviceID);
				}

				ScheduleCollection schedules = Saved(plugin, settings);
				Assert.Equal(5, schedules.Count);
				Assert.Null(host.Events.Find(p => p.EventString == "later"));
				Assert.Null(schedules["once"]);
				Assert.Equal(start.AddDays(1), schedules["daily"].NextInvokeTime);
				Assert.Equal(start.AddDays(7), schedules["weekly"].NextInvokeTime);
				Assert.Equal(start.AddMonths(1), schedules["monthly"].NextInvokeTime);
				// An interval schedule runs on its start time's grid of 30-second steps.
				TimeSpan step = schedules["every"].NextInvokeTime - start;
				Assert.True(step >= TimeSpan.Zero && step.Ticks % TimeSpan.FromSeconds(30).Ticks == 0, step.ToString());
			}
			finally
			{
				plugin.Dispose();
			}
		}

		[Fact]
		public void IntervalAndDailySchedulesKeepToTheirWindowAndWeekdays()
		{
			TestPluginHost host = new TestPluginHost();
			TestProperties settings = new TestProperties();
			DateTime start = DateTime.Today.AddDays(10).AddHours(10);
			IntervalSchedule interval = new IntervalSchedule("window", start, 600, new TimeSpan(12, 0, 0), new TimeSpan(13, 0, 0));
			interval.EnabledDays = new bool[7];
			interval.EnabledDays[(int)start.AddDays(2).DayOfWeek] = true;
			DailySchedule daily = new DailySchedule("weekday", start);
			daily.EnabledDays = new bool[7];
			daily.EnabledDays[(int)start.AddDays(1).DayOfWeek] = true;
			Program plugin = LoadPlugin(host, settings, interval, daily);
			try
			{
				ScheduleCollection schedules = Saved(plugin, settings);
				// Before the window it moves to the window's start, then on to the enabled weekday.
				Assert.Equal(start.Date.AddDays(2).AddHours(12), schedules["window"].NextInvokeTime);
				Assert.Equal(start.AddDays(1), schedules["weekday"].NextInvokeTime);
			}
			finally
			{
				plugin.Dispose();
			}
		}
	}
}

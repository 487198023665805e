/*
 * Checks that LoggingService writes plugin entries to a file named after today's date in LogPath,
 * only for plugin IDs listed in LoggablePlugins, and writes a stop line when it stops. The
 * settings object is shared program state, so the test saves LogPath and LoggablePlugins first and
 * restores them afterwards. The shared collection keeps this test from running in parallel with
 * the other tests that touch the program.
 */
extern alias chipmunk;
using System;
using System.IO;
using System.Threading;
using Chipmunk.Common;
using Chipmunk.Plugins;
using Chipmunk.Plugins.Interfaces;
using Xunit;

namespace Chipmunk.Tests.Services
{
	using chipmunk::Chipmunk;
	using chipmunk::Chipmunk.Common;

	[Collection("Chipmunk program")]
	public class LoggingTests
	{
		/// <summary>
		/// Plugin events are written to the day's log file only for the plugins the settings list.
		/// </summary>
		[Fact]
		public void PluginEventsReachTheDaysLogForListedPluginsOnly()
		{
			Settings settings = IsolatedStorage.Settings;
			string oldPath = settings.LogPath;
			int[] oldPlugins = settings.LoggablePlugins;
			string folder = Path.Combine(Path.GetTempPath(), "h1b-logs-" + Guid.NewGuid());
			Directory.CreateDirectory(folder);
			try
			{
				settings.LogPath = folder;
				settings.LoggablePlugins = new int[] { 17 };
				LoggingService.Start();
				LoggingService.AddLogEntry(Entry(17, "Doorbell"), LogCategoryType.Event);
				LoggingService.AddLogEntry(Entry(18, "Ignored"), LogCategoryType.Event);
				LoggingService.Stop();
				// The file is read only after Running turns false, waiting at most 100 × 20 ms, or
				// two seconds.
				for (int i = 0; i < 100 && LoggingService.Running; i++)
				{
					Thread.Sleep(20);
				}

				// The day's file name is the local date in yyyy-MM-dd form followed by .log.
				string log = File.ReadAllText(Path.Combine(folder, DateTime.Today.ToString("yyyy-MM-dd") + ".log"));
				Assert.Contains("Doorbell", log);
				Assert.DoesNotContain("Ignored", log);
				Assert.Contains("Logging Stopped", log);
			}
			finally
			{
				settings.LogPath = oldPath;
				settings.LoggablePlugins = oldPlugins;
				Directory.Delete(folder, true);
			}
		}

		private static ILogEntry Entry(int pluginID, string caption)
		{
			ILogEntry entry = new LogEntry();
			entry.Caption = caption;
			entry.Description = caption;
			entry.LogEntryType = LogEntryType.Event;
			entry.LogEntryTime = DateTime.Now;
			entry.PluginID = pluginID;
			entry.PluginName = "Plugin " + pluginID;
			return entry;
		}
	}
}

using System;
using System.Timers;
using System.Security.Permissions;
using Chipmunk.Plugins;

namespace Chipmunk
{
	/// <summary>
	/// Singleton that computes sunrise and sunset from the stored location and sends dawn and dusk
	/// events to plugins once a minute.
	/// </summary>
	internal class DawnDusk
	{
		private static readonly Object syncObj = new Object();

		private static DawnDusk dawnDusk;
		private double longitude = 0.0;
		private double latitude = 0.0;
		private SunThreshold sunThreshold;
		private bool enableDawnDusk;
		/// <summary>
		/// Ticks every 60 seconds, so each minute is checked about once and dawn or dusk can fire
		/// only on the minute that matches.
		/// </summary>
		private Timer timer = new Timer(1000 * 60);
		private TimeSpan rise = TimeSpan.Zero;
		private TimeSpan sset = TimeSpan.Zero;
		private bool eventsSubscribed = false;
		/// <summary>
		/// Grabbed at field initialisation, so the plugin host singleton is created before this
		/// service.
		/// </summary>
		private PluginHost pluginHost = PluginHost.GetInstance();

		/// <summary>
		/// Private constructor
		/// </summary>
		[StrongNameIdentityPermission(SecurityAction.Demand, PublicKey = Common.StateService.ChipmunkPublicKey)]
		private DawnDusk()
		{
			Splasher.Status = "Initializing Dawn/Dusk service...";
			// Subscribed once here, so later enable or disable settings changes start or stop the
			// service without recreating it.
			IsolatedStorage.Settings.DawnDuskEnable += new EventHandler(this.Settings_DawnDuskEnable);
			IsolatedStorage.Settings.DawnDuskDisable += new EventHandler(this.Settings_DawnDuskDisable);

			// start service only if user has specified to do so
			if (IsolatedStorage.Settings.EnableDawnDusk)
			{
				this.StartService();
			}
		}

		/// <summary>
		/// Gets an instance to the service
		/// </summary>
		/// <returns></returns>
		internal static DawnDusk GetInstance()
		{
			// Double-checked locking keeps the instance single when several threads first call at
			// the same moment.
			if(dawnDusk == null)
			{
				lock(syncObj)
				{
					if(dawnDusk == null)
					{
						dawnDusk = new DawnDusk();
					}
				}
			}

			return dawnDusk;
		}		

		internal struct SunInfo
		{
			public DateTime Sunrise;
			public DateTime Sunset;

			public SunInfo(DateTime rise, DateTime sset)
			{
				this.Sunrise = rise;
				this.Sunset = sset;
			}
		}

		/// <summary>
		/// Returns the sunrise and sunset times for the given day. If there is no sunrise or no sunset that day, it will return DateTime.MinValue and DateTime.MaxValue respectively.
		/// </summary>
		internal static SunInfo GetSunInformation(DateTime day, double latit, double longit, SunThreshold zenith)
		{
			int N = day.DayOfYear;

			// Longitude in hours, 15 degrees per hour; for example, -75 degrees gives -5 hours.
			double lngHour = longit / 15;

			// Approximate day fraction for 06:00 and 18:00 local solar time; day 100 at lngHour -5
			// gives a rise value of 100 + 11/24, about 100.458.
			double tRise = N + (( 6 - lngHour) / 24);
			double tSset = N + ((18 - lngHour) / 24);
			
			double ztmp = ThreshToDouble(zenith);
			return new SunInfo(computeTime(day, N, latit, longit, tRise, true, ztmp), computeTime(day, N, latit, longit, tSset, false, ztmp));
		}

		internal void SunriseSunset(DateTime date, out string sunriseTime, out string sunsetTime, out bool daytime)
		{
			sunriseTime = string.Empty;
			sunsetTime = string.Empty;
			daytime = false;

			if (IsolatedStorage.Settings.EnableDawnDusk)
			{
				SunInfo info =  GetSunInformation(date, this.latitude, this.longitude, this.sunThreshold);
				sunriseTime = (RoundTime(info.Sunrise.TimeOfDay)).ToString();
				sunsetTime = (RoundTime(info.Sunset.TimeOfDay)).ToString();

				// determine if it is daytime
				if (date.Date == DateTime.Today)
				{
					TimeSpan currentTime = DateTime.Now.TimeOfDay;
					// Both ends are strict, so the exact sunrise or sunset instant counts as
					// night.
					daytime = ((currentTime > info.Sunrise.TimeOfDay)	// now is after sunrise
						&& (currentTime < info.Sunset.TimeOfDay)); 		// now is before sunset
				}
			}
		}

		/// <summary>
		/// Starts the service
		/// </summary>
		private void StartService()
		{
			this.longitude = IsolatedStorage.Settings.Longitude;
			this.latitude = IsolatedStorage.Settings.Latitude;
			this.sunThreshold = IsolatedStorage.Settings.SunThreshold;
			this.enableDawnDusk = IsolatedStorage.Settings.EnableDawnDusk;

			// The flag stops a second Elapsed subscription when the service is started again while
			// it is already running.
			if (!this.eventsSubscribed)
			{
				this.timer.Elapsed += new ElapsedEventHandler(this.timer_Elapsed);
				this.eventsSubscribed = true;
			}
			this.timer.Start();

			// get dawn and dusk times for today
			SunInfo info = GetSunInformation(DateTime.Today, this.latitude, this.longitude, this.sunThreshold);
			this.rise = info.Sunrise.TimeOfDay;
			this.sset = info.Sunset.TimeOfDay;
		}

		/// <summary>
		/// Stop the service
		/// </summary>
		private void StopService()
		{
			this.timer.Stop();

			if (this.eventsSubscribed)
			{
				this.timer.Elapsed -= new ElapsedEventHandler(this.timer_Elapsed);
				this.eventsSubscribed = false;
			}

			// Zero equals midnight, but the timer is stopped and unsubscribed first, so no dusk or
			// dawn event fires after that.
			this.rise = this.sset = TimeSpan.Zero;
		}

		private static double ThreshToDouble(SunThreshold s)
		{
			switch(s)
			{
				case SunThreshold.Official:
					// Zenith angles in radians: 90 degrees 50 minutes for the official horizon,
					// then 96, 102 and 108 degrees for civil, nautical and astronomical twilight.
					return (90+(50.0/60.0)) * (Math.PI / 180.0);
				case SunThreshold.Civil:
					return (96) * (Math.PI / 180.0);
				case SunThreshold.Nautical:
					return (102) * (Math.PI / 180.0);
				case SunThreshold.Astronomical:
					return (108) * (Math.PI / 180.0);
				default:
					// A SunThreshold outside these four values throws when sun times are computed.
					throw new Exception("Unknown SunThreshold value " + s.ToString());
			}
		}

		private static DateTime computeTime(DateTime day, int N, double latit, double longit, double t, bool isRise, double zenith)
		{
			// Sun's mean anomaly in degrees for the approximate time t.
			double M = (0.9856 * t) - 3.289;

			// M in radians
			double MR = M * (Math.PI / 180.0);		

			//  sun's true longitude
			double L = M + (1.916 * Math.Sin(MR)) + (0.020 * Math.Sin(2 * MR)) + 282.634;
			if (L < 0 )
				L += 360;
			if (L >= 360)
				L -= 360;
	
			// sun's right ascension (RA)
			double RAR = L * (Math.PI / 180.0);
			// Atan returns only -90 to 90 degrees, so RA is moved into the same 90-degree quadrant
			// as L below.
			double RA = Math.Atan(0.91764 * Math.Tan(RAR)) * (180.0 / Math.PI);
			if (RA < 0)
				RA += 360;
			if (RA >= 360)
				RA -= 360;

			int Lquadrant  = (int)(L/90) * 90;
			int RAquandrant = (int)(RA/90) * 90;
			RA = RA + (Lquadrant - RAquandrant);
			RA = RA/15;

			// sun's declination
			double sinDec = 0.39782 * Math.Sin(RAR);
			double cosDec = Math.Cos(Math.Asin(sinDec));

			// degrees to radians
			double latR = latit * (Math.PI / 180.0);
			
			// Cosine of the local hour angle; a value outside -1 to 1 means the sun never crosses
			// the chosen zenith that day.
			double cosH = (Math.Cos(zenith) - (sinDec * Math.Sin(latR))) / (cosDec * Math.Cos(latR));

			// Sun always below (polar night) or always above (midnight sun) the zenith: there is
			// no sunrise and no sunset that day.
			if(cosH > 1 || cosH < -1)
			{
				return isRise ? DateTime.MinValue : DateTime.MaxValue;
			}

			double H;
			if(isRise)
				H = 360 - (Math.Acos(cosH) * 180.0 / Math.PI);
			else
				H = Math.Acos(cosH) * 180.0 / Math.PI;

			 H = H/15;

			 // calculate local mean time
			 double LMT = H + RA - (0.06571 * t) - 6.622;

			 // calculate utc time
			 double UT = LMT - (longit / 15);

			if(UT < 0)
				UT = UT + 24;

			if(UT >= 24)
				UT = UT - 24;

			// Builds the UTC hour and minute on the given date, with seconds dropped, as a
			// Local-kind value. Example: UT 13.5 gives 13:30.
			return new DateTime(day.Year, day.Month, day.Day, (int) UT, (int)(60 * (UT%1)), 0).ToLocalTime();
		}

		/// <summary>
		/// Event handler for the Timer to hit
		/// </summary>
		private void timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// we only care about hours and minutes
			TimeSpan timenow = this.RoundTime(DateTime.Now.TimeOfDay);

			// At midnight the rise and set times are recomputed for the new day, and that tick
			// sends no event.
			if (timenow.Equals(new TimeSpan(0,0,0)))
			{
				SunInfo info = GetSunInformation(DateTime.Today, this.latitude, this.longitude, this.sunThreshold);
				this.rise = info.Sunrise.TimeOfDay;
				this.sset = info.Sunset.TimeOfDay;
				return;
			}

			// Rise and sset keep seconds from computeTime, but those are always zero, so the
			// rounded time can match them exactly.
			if(timenow.Equals(this.rise))
			{
				Payload evnt = new Payload(0, "OnChipmunkDawn");
				this.pluginHost.SendInternalEvent(evnt);
			}
			else if(timenow.Equals(this.sset))
			{
				Payload evnt = new Payload(0, "OnChipmunkDusk");
				this.pluginHost.SendInternalEvent(evnt);
			}
		}

		/// <summary>
		/// Truncates the given timespan to whole minutes
		/// </summary>
		/// <param name="timespan"></param>
		/// <returns></returns>
		private TimeSpan RoundTime(TimeSpan timespan)
		{
			// Drops seconds and milliseconds, and also days, so the value always stays under 24
			// hours.
			return new TimeSpan(timespan.Hours, timespan.Minutes, 0);
		}

		/// <summary>
		/// Event handler when the dawn/dusk service is enabled
		/// </summary>
		private void Settings_DawnDuskEnable(object sender, EventArgs e)
		{
			// start dawn and dusk service
			this.StartService();
		}

		/// <summary>
		/// Event handler when the dawn/dusk service is disabled
		/// </summary>
		private void Settings_DawnDuskDisable(object sender, EventArgs e)
		{
			// stop dawn and dusk service
			this.StopService();
		}
	}
}

extern alias chipmunk;
using System;
using Xunit;

namespace Chipmunk.Tests.Services
{
	using chipmunk::Chipmunk;

	public class DawnDuskTests
	{
		/// <summary>
		/// London at midsummer: sunrise about 03:43 and sunset about 20:21 UTC.
		/// </summary>
		[Fact]
		public void SunriseAndSunsetForAFixedDateAndPlace()
		{
			DawnDusk.SunInfo info = DawnDusk.GetSunInformation(new DateTime(2026, 6, 21), 51.5, -0.12, SunThreshold.Official);
			Assert.InRange(info.Sunrise.ToUniversalTime().TimeOfDay, new TimeSpan(3, 38, 0), new TimeSpan(3, 48, 0));
			Assert.InRange(info.Sunset.ToUniversalTime().TimeOfDay, new TimeSpan(20, 16, 0), new TimeSpan(20, 26, 0));
		}

		/// <summary>
		/// No sunrise or sunset that day (polar night, midnight sun) gives MinValue and MaxValue.
		/// </summary>
		[Theory]
		[InlineData(12)]
		[InlineData(6)]
		public void PolarDaysHaveNoSunriseAndNoSunset(int month)
		{
			DawnDusk.SunInfo info = DawnDusk.GetSunInformation(new DateTime(2026, month, 21), 78.2, 15.6, SunThreshold.Official);
			Assert.Equal(DateTime.MinValue, info.Sunrise);
			Assert.Equal(DateTime.MaxValue, info.Sunset);
		}
	}
}

/*
 * Formats a time of day by treating the TimeSpan's ticks as a DateTime; the default form drops
 * zero minutes, so 9:00 becomes "9 AM".
 */
using System;

namespace Shared
{
	public static class TimeSpanHelper
	{
		public static string ToFormat(this TimeSpan timeSpan, string format)
		{
			var time = new DateTime(timeSpan.Ticks);
			return time.ToString(format);
		}

		public static string ToFormat(this TimeSpan timeSpan)
		{
			var time = new DateTime(timeSpan.Ticks);

			return time.Minute == 0 ? time.ToString("h tt") : time.ToString("h:mm tt");
		}
	}
}

using System;

namespace common.x.systemex
{
	/// <summary>
	/// Unix times (seconds since 1970-01-01 UTC) and UTC kinds of DateTime values.
	/// </summary>
	public static class DateTimeEx
	{
		public static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static DateTime FromUnixTime(long seconds)
		{
			return Epoch.AddSeconds(seconds);
		}

		public static long ToUnixTime(this DateTime dateTime)
		{
			return (long)(dateTime.AsUtc() - Epoch).TotalSeconds;
		}

		/// <summary>
		/// The same instant as a UTC DateTime: a local time is converted, an unspecified one is taken as UTC.
		/// </summary>
		public static DateTime AsUtc(this DateTime dateTime)
		{
			switch (dateTime.Kind)
			{
				case DateTimeKind.Local:
					return dateTime.ToUniversalTime();
				case DateTimeKind.Unspecified:
					return DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
				default:
					return dateTime;
			}
		}
	}
}

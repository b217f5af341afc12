/*
 * Reads the device clock on every call, as local time or as UTC.
 */
using System;
using online.client.dateTimeProvider;

namespace online.client.cache
{
	/// <summary>
	/// The device's clock.
	/// </summary>
	public class DateTimeProvider : IDateTimeProvider
	{
		public DateTime LocalNow()
		{
			return DateTime.Now;
		}

		public DateTime UtcNow()
		{
			return DateTime.UtcNow;
		}
	}
}

/*
 * Gives the current UTC time as a DateTime and as milliseconds since the Unix epoch.
 */
using System;

namespace common.x.systemex
{
	public class UtcDateTimeProvider : IUtcDateTimeProvider
	{
		private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public DateTime Epoch
		{
			get { return epoch; }
		}

		public DateTime UtcNow
		{
			get { return DateTime.UtcNow; }
		}

		public double UtcNowMs
		{
			get { return (DateTime.UtcNow - epoch).TotalMilliseconds; }
		}

		public long UtcNowMsLong()
		{
			// Truncates toward zero, e.g. 1.9 ms gives 1.
			return (long)UtcNowMs;
		}
	}
}

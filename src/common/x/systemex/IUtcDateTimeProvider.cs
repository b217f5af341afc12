/*
 * UTC clock giving the epoch, the current time, and now in milliseconds.
 */
using System;

namespace common.x.systemex
{
	public interface IUtcDateTimeProvider
	{
		DateTime Epoch { get; }
		DateTime UtcNow { get; }
		double UtcNowMs { get; }
		long UtcNowMsLong ();
	}
}

/*
 * The outcome of a location lookup: the location, the request and response completion times, an
 * error code and a message.
 */
using System;

namespace online.common.services.location
{
	public class LocationResult
	{
		public Location location;
		public DateTime reqCompleted;
		public DateTime resCompleted;
		public int errorCode;
		public string message;
	}
}

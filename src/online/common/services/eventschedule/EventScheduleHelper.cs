using System;

namespace online.common.services.eventschedule
{
	public static class EventScheduleHelper
	{
		/// <summary>
		/// Whether the schedule's window holds the present moment (UTC): from its start time until its end time.
		/// </summary>
		public static bool IsHappening(EventScheduleDTO schedule)
		{
			DateTime now = DateTime.UtcNow;
			return schedule != null && schedule.startTime <= now && now < schedule.endTime;
		}
	}
}

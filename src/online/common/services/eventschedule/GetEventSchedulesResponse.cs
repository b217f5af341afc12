/*
 * Event schedules returned by the server, as EventScheduleDTO.
 */
namespace online.common.services.eventschedule
{
	public class GetEventSchedulesResponse
	{
		public EventScheduleDTO[] schedules;
	}
}

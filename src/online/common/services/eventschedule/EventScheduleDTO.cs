/*
 * An event's schedule window, meta, optional next run and schedule definition id. Clone's shallow
 * copy is a full copy here, since every field is a value type or an immutable string.
 */
using System;

namespace online.common.services.eventschedule
{
	public class EventScheduleDTO
	{
		public long id;
		public long eventType_id;
		public string name;
		public string meta;
		public DateTime startTime;
		public DateTime endTime;
		public DateTime? nextRunOn;
		public long? itemTxScheduleDef_id;

		public EventScheduleDTO Clone()
		{
			return (EventScheduleDTO)MemberwiseClone();
		}
	}
}

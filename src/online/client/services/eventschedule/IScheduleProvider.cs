using System.Collections.Generic;
using online.common.services.eventschedule;

namespace online.client.services.eventschedule
{
    /// <summary>
    /// The getters read cached data, so call CacheScheduleData first; the int overload narrows
    /// results to one type.
    /// </summary>
    public interface IScheduleProvider
    {

        /// <summary>
        /// Loads game modes with configured start/end times relative to the current time.
        /// </summary>
        void CacheScheduleData(EventScheduleDTO[] schedules);


        /// <summary>
        /// Get current cached event schedules
        /// </summary>
        /// <returns></returns>
        List<EventScheduleDTO> GetEventSchedules();


        /// <summary>
        /// Get current cached event schedules for specified type
        /// </summary>
        /// <returns></returns>
        List<EventScheduleDTO> GetEventSchedules(int type);

    }
}

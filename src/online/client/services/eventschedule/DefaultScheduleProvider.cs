/*
 * Keeps event schedules in memory in two forms: a flat list and lists grouped by eventType_id.
 * CacheScheduleData replaces both wholesale, and the two getters read them.
 */
using System.Collections.Generic;
using online.common.services.eventschedule;

namespace online.client.services.eventschedule
{
    public class DefaultScheduleProvider : IScheduleProvider
    {
        private List<EventScheduleDTO> _eventScheduleCache = new List<EventScheduleDTO>();
        private Dictionary<long, List<EventScheduleDTO>> _eventsByTypeMap = new Dictionary<long, List<EventScheduleDTO>>();

        void IScheduleProvider.CacheScheduleData(EventScheduleDTO[] schedules)
        {
            // A null input is treated as an empty array, so passing null clears the cache.
            schedules = schedules ?? new EventScheduleDTO[0];
            // Clear out
            _eventScheduleCache.Clear();
            // Both stores are cleared so that no schedules from an earlier call remain.
            _eventsByTypeMap.Clear();

            _eventScheduleCache.AddRange(schedules);
            foreach (var e in _eventScheduleCache)
            {
                List<EventScheduleDTO> list;
                if (!_eventsByTypeMap.TryGetValue(e.eventType_id, out list))
                {
                    // The first schedule of each type creates its list; types 3, 5, 3 give {3:
                    // [first, third], 5: [second]}.
                    _eventsByTypeMap[e.eventType_id] = list = new List<EventScheduleDTO>();
                }
                list.Add(e);
            }
        }

        List<EventScheduleDTO> IScheduleProvider.GetEventSchedules(int type)
        {
            List<EventScheduleDTO> list;
            _eventsByTypeMap.TryGetValue(type, out list);
            // An unknown type returns a new empty list, never null.
            return list ?? new List<EventScheduleDTO>(0);
        }

        List<EventScheduleDTO> IScheduleProvider.GetEventSchedules()
        {
            // The live internal list is returned, so caller edits change the cache and the next
            // CacheScheduleData clears it in place.
            return _eventScheduleCache;
        }
    }
}

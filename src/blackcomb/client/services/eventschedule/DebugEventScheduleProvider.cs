/*
 * Wraps a DefaultScheduleProvider as an IScheduleProvider and keeps clones of the schedules it was
 * last given, so debug calls can open events and later restore their times. Reads and caching pass
 * through to the inner provider. The unlock methods set start to now and end to DateTime.MaxValue
 * on the schedules the inner provider returns. LockByQuestId and RestoreAll take their times from
 * the saved clones, so CacheScheduleData must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using online.common.services.eventschedule;
using online.client.services.eventschedule;
using UnityEngine;

namespace blackcomb.client.services.eventschedule
{
	public class DebugEventScheduleProvider : MonoBehaviour, IScheduleProvider
	{
		//=========================================================
		// variables
		//=========================================================

		private IScheduleProvider _scheduleProvider = new DefaultScheduleProvider();
		private EventScheduleDTO[] _originalCopy;
		/// <summary>
		/// Quest ids are schedule ids plus this offset: quest 90000005 maps to schedule id 5.
		/// </summary>
		private const int QuestIdNumberspace = 90000000;

		//==========================================================

		// functions
		//==========================================================

		void IScheduleProvider.CacheScheduleData(EventScheduleDTO[] schedules)
		{
			// Null input becomes an empty array, so the clone and cache steps work on nothing.
			schedules = schedules ?? new EventScheduleDTO[0];
			
			_originalCopy = schedules.Select(x => x.Clone()).ToArray();
			
			_scheduleProvider.CacheScheduleData(schedules);
		}
		
		List<EventScheduleDTO> IScheduleProvider.GetEventSchedules()
		{
			return _scheduleProvider.GetEventSchedules();
		}

		List<EventScheduleDTO> IScheduleProvider.GetEventSchedules(int type)
		{
			return _scheduleProvider.GetEventSchedules(type);
		}

		public void RestoreAll()
		{
			_scheduleProvider.CacheScheduleData(_originalCopy);
		}
		
		public void UnlockAll()
		{
			Unlock(_scheduleProvider.GetEventSchedules());
		}

		public void UnlockByQuestId(IEnumerable<int> questIds)
		{
			// ToDictionary throws if two schedules share an id. Quest ids with no matching
			// schedule are skipped.
			var originalSchedules = _scheduleProvider.GetEventSchedules().ToDictionary(x => x.id);
			foreach (var questId in questIds)
			{
				EventScheduleDTO schedule;
				if (originalSchedules.TryGetValue(questId - QuestIdNumberspace, out schedule))
				{
					schedule.startTime = DateTime.UtcNow;
					schedule.endTime = DateTime.MaxValue;
				}
			}
		}
		
		public void LockByQuestId(IEnumerable<int> questIds)
		{
			// Unlike UnlockByQuestId, an id missing from either dictionary throws
			// KeyNotFoundException from the indexer, and duplicate ids throw in ToDictionary.
			var lockSchedule = _originalCopy.ToDictionary(x => x.id);
			var originalSchedule = _scheduleProvider.GetEventSchedules().ToDictionary(x => x.id);
			foreach (var questId in questIds)
			{
				EventScheduleDTO lockSched = originalSchedule[questId - QuestIdNumberspace];
				EventScheduleDTO original = lockSchedule[questId - QuestIdNumberspace];

				lockSched.startTime = original.startTime;
				lockSched.endTime = original.endTime;
			}
		}
		
		private void Unlock(IEnumerable<EventScheduleDTO> schedules)
		{
			foreach (var schedule in schedules)
			{
				schedule.startTime = DateTime.UtcNow;
				schedule.endTime = DateTime.MaxValue;
			}
		}
	}
}

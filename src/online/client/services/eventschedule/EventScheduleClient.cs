/*
 * Passes schedules received from the server to a schedule provider and filters them by time. The
 * clock is the projected server time when a server-time provider gives one, and otherwise the
 * device's UTC clock.
 */
using System;
using System.Collections.Generic;
using common.x.systemex;
using online.client.bootstrap;
using online.client.services.healthcheck;
using online.common.services.eventschedule;

namespace online.client.services.eventschedule
{
	/// <summary>
	/// The event schedules sent by the server, held by a schedule provider, and which of them run
	/// now by the server's clock.
	/// </summary>
	public class EventScheduleClient : AbstractServiceClient
	{
		private readonly IUtcDateTimeProvider _dateTimeProvider;
		private readonly IServerDateTimeProvider _serverDateTimeProvider;
		private readonly IScheduleProvider _scheduleProvider;

		public EventScheduleClient(RequestFactory requestFactory, IUtcDateTimeProvider dateTimeProvider,
		                           IServerDateTimeProvider serverDateTimeProvider, IScheduleProvider scheduleProvider)
			: base(requestFactory)
		{
			// Missing providers are replaced with defaults, so only the server-time provider may
			// be null.
			_dateTimeProvider = dateTimeProvider ?? new UtcDateTimeProvider();
			_serverDateTimeProvider = serverDateTimeProvider;
			_scheduleProvider = scheduleProvider ?? new DefaultScheduleProvider();
		}

		public void CacheScheduleData(EventScheduleDTO[] schedules)
		{
			_scheduleProvider.CacheScheduleData(schedules);
		}

		public List<EventScheduleDTO> GetEventSchedules()
		{
			return _scheduleProvider.GetEventSchedules();
		}

		private DateTime Now
		{
			get
			{
				// A null projection falls back to the device's UTC time.
				DateTime? server = _serverDateTimeProvider != null ? _serverDateTimeProvider.ProjectedServerTime : null;
				return server ?? _dateTimeProvider.UtcNow;
			}
		}

		public List<EventScheduleDTO> GetActiveEventSchedules()
		{
			DateTime now = Now;
			// The start is inclusive and the end exclusive: a schedule from 10:00 to 12:00 is
			// active at 10:00 but not at 12:00.
			return GetEventSchedules().FindAll(s => s.startTime <= now && now < s.endTime);
		}
	}
}

/*
 * Derives a client-side view of one quest's progress from its definition, the player's saved quest
 * record (null when there is none) and an optional event schedule, using projected server time as
 * the clock. The constructor stores its inputs and runs one full recompute. UpdateState reruns it
 * and calls the callback from SetStatusChangeCallback only when the start status changed. Each
 * recompute sets the objective flags first, because completion reads them. Then it sets the
 * counters, then the lock and unlock dates (chosen by event world or key dungeon), and finally the
 * start status from the validator.
 */
using System;
using blackcomb.common.services.quest;
using common.x.systemex;
using online.client.services.healthcheck;
using online.common.services.eventschedule;

namespace blackcomb.client.services {

	public partial class BlackcombQuestProgress {

		/// <summary>
		/// Results of EventStatus comparing server time against the schedule window;
		/// CalculateEventEndDate and CalculateNextEventWindow both switch on them.
		/// </summary>
		private const int EventStatusPast   = -1;
		private const int EventStatusNow    = 0;
		private const int EventStatusFuture = 1;

		private IServerDateTimeProvider _serverDateTimeProvider;
		/// <summary>
		/// Optional listener used by UpdateState; null until SetStatusChangeCallback is called, and
		/// a later call replaces it rather than adding another.
		/// </summary>
		private Action<BlackcombQuestProgress> _onStartStatusChange;


		public BlackcombQuestProgress( IBlackcombQuestDef questDef,
		                               BlackcombQuestDTO instance,
		                               EventScheduleDTO schedule,
		                               global::common.x.systemex.IUtcDateTimeProvider dateTimeProvider,
		                               IServerDateTimeProvider serverDateTimeProvider )
		{
			QuestDef                 = questDef;
			Instance                 = instance;
			Schedule                 = schedule;
			_serverDateTimeProvider = serverDateTimeProvider;

			// No callback can be registered yet, so the initial status is computed without any
			// notification.
			SetInitialState();
		}

		#region Public

		public IBlackcombQuestDef              QuestDef      { get; private set; }
		public BlackcombQuestDTO               Instance      { get; private set; } // quest
		public EventScheduleDTO                Schedule      { get; private set; } // event
		public bool                            IsComplete    { get; private set; }
		public bool                            IsCleared     { get; private set; }
		public int                             NumberOfPlays { get; private set; }
		public bool                            Objective1Complete { get; private set; }
		public bool                            Objective2Complete { get; private set; }
		public bool                            Objective3Complete { get; private set; }

		public int           SuccessSinceUnlock { get; private set; } // successCount towards unlock requirements (as opposed to Instance.successCounter)
		public int           SuccessUntilLock   { get; private set; } // successCount towards lock requirements
		public DateTime?     NextLockDate       { get; private set; } // next date when quest is locked
		public DateTime?     NextUnlockDate     { get; private set; } // next date when quest is unlocked


		public void UpdateState()
		{
			// Captured before the recompute so the comparison sees only this call's change.
			BlackcombQuestStartOutput.QuestStartStatus previousQuestStartStatus = StartStatus;
			UpdateStateInternal();
			if ( StartStatus != previousQuestStartStatus ) {
				OnStartStatusChange();
			}
		}

		private void OnStartStatusChange()
		{
			if ( _onStartStatusChange != null )
				_onStartStatusChange( this );
		}

		#endregion
		#region Private

		private void SetInitialState()
		{
			UpdateStateInternal();
		}

		private void UpdateStateInternal()
		{
			// Read once so every date and the start status in this pass are measured against the
			// same instant.
			DateTime projectedServerTime = _serverDateTimeProvider.ProjectedServerTime.Value;

			// Must run before ProcessIsComplete, which reads the three objective flags.
			CheckCompletedObjectives();

			IsComplete    = ProcessIsComplete();
			IsCleared     = ProcessIsCleared();
			NumberOfPlays = GetNumberOfPlays();

			// With no record the full SuccessToLock remains, e.g. 3; otherwise 3 minus successes
			// since unlock, and a negative SuccessToLock becomes -1.
			SuccessUntilLock   = Instance == null ? QuestDef.SuccessToLock : CalculatePlaysTillLock();
			SuccessSinceUnlock = Instance == null ? 0 : Instance.successSinceUnlock;

			// Event-world quests take both dates from the schedule; other quests use the unlock
			// duration for the lock date and a cooldown for the unlock date.
			if ( BlackcombQuestValidator.IsEventWorld( QuestDef ) ) {
				NextLockDate   = CalculateEventEndDate( projectedServerTime );
				NextUnlockDate = CalculateNextEventWindow( projectedServerTime );
			} else {   // NON EVENT WORLD maps
				NextLockDate = CalculateDurationExpire( projectedServerTime );
				if ( BlackcombQuestValidator.IsKeyDungeon( QuestDef ) ) {
					NextUnlockDate = CalculateUnlockCooldown();
				} else {
					NextUnlockDate = CalculateCooldownExpire();
				}
			}

			// Set last, after all other state, so UpdateState compares the status produced from
			// this pass's values.
			StartStatus = BlackcombQuestValidator.Validate( projectedServerTime, QuestDef, Instance, Schedule );
		}

		public void SetStatusChangeCallback( Action<BlackcombQuestProgress> onStartStatusChange )
		{
			_onStartStatusChange = onStartStatusChange;
		}

		/// <summary>
		/// Both bounds are inclusive: a time equal to startTime or endTime counts as now. A null
		/// schedule counts as past, which makes both event date methods return null.
		/// </summary>
		private int EventStatus( DateTime projectedServerTime )
		{
			if ( Schedule != null ) {
				DateTime now = projectedServerTime;
				if ( now < Schedule.startTime )
					return EventStatusFuture;
				if ( now > Schedule.endTime )
					return EventStatusPast;

				return EventStatusNow;
			}

			// if something doesn't exists then dont show it. it should not happen, but handle the null exception
			return EventStatusPast;
		}

		/// <summary>
		/// Returns endTime while the event is current or upcoming; returns null once it has passed
		/// or when there is no schedule.
		/// </summary>
		private DateTime? CalculateEventEndDate( DateTime projectedServerTime )
		{
			int status = EventStatus( projectedServerTime );
			switch ( status ) {
				case EventStatusNow:
					return Schedule.endTime;
				case EventStatusFuture: // if the event is still in the future, treat it as if it will end
					return Schedule.endTime;
			}
			return null;
		}

		/// <summary>
		/// Only an upcoming event yields an unlock date, its start time; during or after the event
		/// there is none.
		/// </summary>
		private DateTime? CalculateNextEventWindow( DateTime projectedServerTime )
		{
			int status = EventStatus( projectedServerTime );
			switch ( status ) {
				case EventStatusNow:
					return null;
				case EventStatusFuture:
					return Schedule.startTime;
			}
			return null;
		}

		/// <summary>
		/// Key-dungeon unlock date. Negative CooldownTime gives null. Once successes since unlock
		/// equal SuccessToLock, the cooldown counts from the last play; otherwise it counts from
		/// the end of the unlock duration. E.g. lastTimeUnlock T, Duration 3600, CooldownTime 600
		/// gives T+4200 s. The chosen timestamp must be set.
		/// </summary>
		private DateTime? CalculateUnlockCooldown()
		{
			if ( Instance == null ||
			     QuestDef.CooldownTime < 0 ) // is infinite
				return null;
			bool    useLastTimePlayed = QuestDef.SuccessToLock == Instance.successSinceUnlock;
			DateTime refTime          = useLastTimePlayed ? DateTimeEx.FromUnixTime( Instance.lastTimePlayed.Value ) : DateTimeEx.FromUnixTime( Instance.lastTimeUnlock.Value ) + TimeSpan.FromSeconds( QuestDef.Duration );
			return refTime + TimeSpan.FromSeconds( QuestDef.CooldownTime );
		}

		/// <summary>
		/// Unlock date only once successes since unlock reach a non-negative SuccessToLock, counted
		/// CooldownTime seconds from the last unlock; e.g. SuccessToLock 2 with 1 success gives
		/// null, with 2 gives lastTimeUnlock plus the cooldown.
		/// </summary>
		private DateTime? CalculateCooldownExpire()
		{
			if ( Instance == null )
				return null;
			if ( QuestDef.SuccessToLock < 0 ||
			     QuestDef.SuccessToLock > Instance.successSinceUnlock )
				return null;

			if ( !Instance.lastTimeUnlock.HasValue )
				return null;

			return DateTimeEx.FromUnixTime( Instance.lastTimeUnlock.Value ) + TimeSpan.FromSeconds( QuestDef.CooldownTime );
		}

		/// <summary>
		/// Lock date is last unlock plus Duration seconds; null for a negative Duration, for no
		/// recorded unlock, or once that time has passed.
		/// </summary>
		private DateTime? CalculateDurationExpire( DateTime projectedServerTime )
		{
			if ( Instance == null )
				return null;
			DateTime? expire = QuestDef.Duration < 0 || !Instance.lastTimeUnlock.HasValue ? (DateTime?)null : DateTimeEx.FromUnixTime( Instance.lastTimeUnlock.Value ) + TimeSpan.FromSeconds( QuestDef.Duration );
			if ( !expire.HasValue || ( expire.HasValue && expire.Value < projectedServerTime ) ) // timer has expired
				return null;
			return expire;
		}

		private int CalculatePlaysTillLock()
		{
			if ( Instance == null )
				return QuestDef.SuccessToLock;
			return QuestDef.SuccessToLock < 0 ? -1 : QuestDef.SuccessToLock - Instance.successSinceUnlock;
		}

		/// <summary>
		/// Compares NextUnlockDate with a fresh server time rather than the snapshot of the last
		/// recompute, so it can turn false between updates.
		/// </summary>
		public bool IsLockedSecret()
		{
			if ( NextUnlockDate.HasValue ) {
				DateTime sessionCooldownEnds = NextUnlockDate.Value;
				bool     isSessionLimited    = sessionCooldownEnds > _serverDateTimeProvider.ProjectedServerTime.Value;
				return isSessionLimited;
			}
			return false;
		}

		private bool ProcessIsCleared()
		{
			return Instance != null && Instance.successCounter > 0;
		}

		/// <summary>
		/// When either input is missing the flags keep their previous values (false on the first
		/// run).
		/// </summary>
		private void CheckCompletedObjectives()
		{
			if ( Instance == null || QuestDef == null ) {
				return;
			}

			// either _Amount == 0 -> no objective or we've already checked through serialized data
			Objective1Complete = QuestDef.Objective1Amount == 0
				|| Instance.objective1Met
				|| BlackcombQuestValidator.IsObjectiveComplete( QuestDef.Objective1Amount, Instance.objective1Counter, QuestDef.Objective1ComparisonFunction );

			Objective2Complete = QuestDef.Objective2Amount == 0
				|| Instance.objective2Met
				|| BlackcombQuestValidator.IsObjectiveComplete( QuestDef.Objective2Amount, Instance.objective2Counter, QuestDef.Objective2ComparisonFunction );

			Objective3Complete = QuestDef.Objective3Amount == 0
				|| Instance.objective3Met
				|| BlackcombQuestValidator.IsObjectiveComplete( QuestDef.Objective3Amount, Instance.objective3Counter, QuestDef.Objective3ComparisonFunction );

		}

		private bool ProcessIsComplete()
		{
			// Requires at least one recorded play in addition to all three objectives.
			return Instance != null && Instance.lastTimePlayed != null && Objective1Complete && Objective2Complete && Objective3Complete;
		}

		private int GetNumberOfPlays()
		{
			return Instance == null ? 0 : Instance.playsCounter;
		}

		#endregion
	}

}

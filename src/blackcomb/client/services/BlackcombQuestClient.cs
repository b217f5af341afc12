/*
 * Tracks the player's quest instances against the quest definitions from the sim data and answers
 * progress, unlock, schedule, cooldown and skull-count questions about them. StartSystem sends the
 * saved cache hash to the server, and its success handler Start builds the id-and-version index of
 * definitions once, merges the returned instances into the persistent cache and rebuilds the
 * in-memory instance arrays from it. UpdateCache repeats the merge and rebuild for quest update
 * results. Every progress query goes through GetQuestProgress, which pairs an instance with the
 * definition version it was played on, so Start must run before any query.
 */
namespace blackcomb.client.services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using online.client.bootstrap;
    using blackcomb.common.services.quest;
	using online.client.cache;
    using blackcomb.client.services.inventory;
    using online.client.services.eventschedule;
    using online.common.services.eventschedule;
    using global::common.x.tinyjson;
    using Lornetro;
    using global::common.x.systemex;
    using online.common.bootstrap.errorreporting;
    using online.client.services.healthcheck;

	
	public class BlackcombQuestClient : AbstractServiceClient, IBlackcombQuest
	{
		// Set while the quests' state is being fetched from the server.
		public static bool IS_QUEST_STATE_LOADING;

        /// <summary>
        /// Every quest and story-quest definition from the sim data, filled only on the first Start
        /// call and then reused by later calls.
        /// </summary>
        public readonly List<IBlackcombQuestDef> questDefs = new List<IBlackcombQuestDef>();
        /// <summary>
        /// Definition lookup keyed by quest id, with each value holding every version of that
        /// definition.
        /// </summary>
        public Dictionary<int, BlackcombIQuestDefVersions> QuestDefsByIdAndVersion { get; private set; }
        /// <summary>
        /// Instances keyed by their definition id; rebuilt from the persistent cache by Start and
        /// UpdateCache.
        /// </summary>
        public Dictionary<int, BlackcombQuestDTO> QuestIntancesByDefId           { get; private set; } 
        public BlackcombQuestDTO[]                 QuestIntances                 { get; private set; } 
        public const int                           STORY_SPACEMAP_ID             = 1;
        public const int                           SKULLS_PER_CAMPAIGN_QUEST     = 3;
        /// <summary>
        /// Three skulls for each story or bonus campaign definition, recomputed on every Start.
        /// </summary>
        public int                                 TotalAvailableSkulls          { get; private set; }
        /// <summary>
        /// Used both as the cache entry holding the instance array and as the key of its change
        /// number in the cache hash.
        /// </summary>
        public const String                        QUESTINSTANCE_CACHE_KEY       = "BlackcombQuestInstance";
        protected readonly ClientCache             _persistentCache;
        private readonly BlackcombItemTxClient     _inventoryClient;
        private readonly EventScheduleClient       _scheduleClient;
        private readonly IUtcDateTimeProvider      _dateTimeProvider;
        private readonly IServerDateTimeProvider   _serverDateTimeProvider;
        private readonly IExceptionReporter        _exceptionReporter;
        /// <summary>
        /// Int32.MinValue means "not computed"; SkullCount fills it and InvalidateCachedSkullCount
        /// resets it.
        /// </summary>
        private int                                cachedSkullCount        = Int32.MinValue;

		public BlackcombQuestClient(
            RequestFactory requestFactory, 
            BlackcombItemTxClient inventoryClient,
            EventScheduleClient scheduleClient,
            IUtcDateTimeProvider dateTimeProvider,
            IServerDateTimeProvider serverDateTimeProvider,
            ClientCache cache,
            IExceptionReporter exceptionReporter) : base(requestFactory)
		{
            _persistentCache            = cache;
            _inventoryClient            = inventoryClient;
            _scheduleClient             = scheduleClient;
            _serverDateTimeProvider     = serverDateTimeProvider;
            _dateTimeProvider           = dateTimeProvider;
            _exceptionReporter          = exceptionReporter;

            // Starts empty so lookups made before Start find nothing instead of hitting a null
            // collection.
            QuestIntances				= new BlackcombQuestDTO[0];
			QuestIntancesByDefId		= new Dictionary<int, BlackcombQuestDTO>();
			QuestDefsByIdAndVersion		= new Dictionary<int, BlackcombIQuestDefVersions>();
		}
        /// <summary>
        /// Holds all versions of one quest definition keyed by version number, so an instance
        /// started on an older version still resolves to the definition it was played with.
        /// </summary>
        public class BlackcombIQuestDefVersions
        {
            private readonly int                                    _questDefId;
            private readonly Dictionary<int,IBlackcombQuestDef>     _questDefVersions = new Dictionary<int,IBlackcombQuestDef>();

            public BlackcombIQuestDefVersions( int questDefId )
            {
                _questDefId = questDefId;
            }

            public void AddIQuestDef( IBlackcombQuestDef questDef )
            {
                // A second definition with the same version replaces the first instead of
                // throwing.
                _questDefVersions[ questDef.Version ] = questDef;
            }

            public IBlackcombQuestDef GetVersion( int version )
            {
                IBlackcombQuestDef questDef;
                if ( _questDefVersions.TryGetValue( version, out questDef ) )
                {
                    return questDef;
                }

                // Throws when an instance refers to a version that the loaded sim data no longer
                // has; GetQuestProgress lets this propagate.
                throw new Exception(String.Format("The quest def version you requested ({0}), but the server told me to play ({1}), have a hotfix", version, _questDefId));
            }

            public IBlackcombQuestDef GetLastVersion()
            {
                // Max throws on an empty map, but Start creates each entry together with its first
                // definition, so entries built there always have at least one version.
                var maxVersion = _questDefVersions.Keys.Max();
                return _questDefVersions[maxVersion];
            }
        }
        
        #region Client Request Methods
        public IServiceRequest<StartBlackcombQuestClientResponse> StartSystem()
        {
            // Sends the hash saved by the last Start or UpdateCache, or an empty map if none was
            // saved; the response is handled by Start.
            var hash    = _persistentCache.LoadCacheHash() ?? new Dictionary<String, String>(0);
            var req     = new StartBlackcombQuestClientRequest { cacheHash = hash };
            return 
                CreatePostServiceRequest<StartBlackcombQuestClientRequest, StartBlackcombQuestClientResponse>()
                    .WithPostBody( req )
                    .WithSuccessHandler( Start );
        }
        
        /// <summary>
        /// Per-world cursor for LoopThroughQuests: the difficulty tier being walked, the location
        /// index where that tier begins, and whether a later tier was found.
        /// </summary>
        private class WorldDifficultyAndIndex
        {
            public int difficulty;
            public int index;
            public bool hasMoreDifficulties;
        }

        /// <summary>
        /// Visits the secret location's events in order and stops as soon as opFunc returns true,
        /// which is the reverse of LoopThroughQuests, where returning false stops.
        /// </summary>
        public void LoopThroughSecretLocationQuests(Func<SimQuestDefinition, int, bool> opFunc)
        {
            SimLocationDefinition secretLoc = (SimLocationDefinition)_inventoryClient.SimDataManager.GetTunableObjectOfType(SimDataTypes.Location,GlobalVars.GetSecretLocationId());

            for (int x = 0; x < secretLoc.Events.Count; x++)
            {
                // The cast yields null for events that are not SimQuestDefinition, and that null
                // is passed on to opFunc.
                SimQuestDefinition quest = secretLoc.Events[x] as SimQuestDefinition;
                if (opFunc(quest, x))
                    return;
            }
        }

        /// <summary>
        /// Visits quests on a space map one difficulty tier at a time across all worlds: each world
        /// is walked until its locations change difficulty, the cursor is saved, and when the last
        /// world breaks this way the outer loop restarts at world 0. Returning false from opFunc
        /// ends the whole walk. With ignoreUnlockState left at true, locked worlds and locations
        /// are included.
        /// </summary>
        public void LoopThroughQuests(Func<IBlackcombQuestDef, bool> opFunc,int spaceMapId, bool ignoreUnlockState = true )
        {
            var space_map = _inventoryClient.SimDataManager.GetTunableObjectOfType( SimDataTypes.SpaceMap, spaceMapId ) as SimSpaceMapDefinition;
            if ( null == space_map )
            {
                GARLETORDebug.LogError( "Space Map id was not found.  id:" + spaceMapId );
                return;
            }

            List<SimWorldDefinition> worlds = space_map.Worlds;

            Dictionary<SimWorldDefinition, WorldDifficultyAndIndex> worldToDifficulty = new Dictionary<SimWorldDefinition, WorldDifficultyAndIndex>();

            // Caps total outer iterations, restarts included, at 100 so a restart cycle cannot
            // loop forever.
            int badCounter = 0;
            for ( int iWorld = 0; iWorld < worlds.Count; iWorld++ )
            {
                if ( ++badCounter > 100 )
                {
                    GARLETORDebug.LogError( "Error going through quests.  Loop exited after " + 100 + " iterations." );
                    break;
                }
                SimWorldDefinition world = worlds[ iWorld ];
                if ( !ignoreUnlockState && !world.IsUnlocked( this ) )
                    continue;
                List<SimLocationDefinition> locations = world.Locations;
                // An empty last world cannot break on a tier change, so it checks whether any
                // other world still has a tier left and restarts from world 0 if so.
                if ( locations.Count == 0 && ( iWorld == worlds.Count - 1 ) )
                {
                    bool bail_out = false;
                    foreach ( WorldDifficultyAndIndex woAr in worldToDifficulty.Values )
                    {
                        if ( woAr.hasMoreDifficulties )
                        {
                            bail_out = true;
                            break;
                        }
                    }
                    if ( bail_out )
                        iWorld = -1;
                    continue;
                }

                WorldDifficultyAndIndex worldAndArchieve;
                if ( !worldToDifficulty.TryGetValue( world, out worldAndArchieve ) )
                {
                    // The first visit starts at index 0 with the difficulty of the first location;
                    // a world with no locations that is not last reaches this with an empty list.
                    worldAndArchieve = new WorldDifficultyAndIndex{ difficulty = locations[ 0 ].worldDifficultyId, index = 0 };
                    worldToDifficulty[ world ] = worldAndArchieve;
                }

                for ( int iLocation = worldAndArchieve.index;  iLocation < locations.Count; iLocation++ )
                {
                    SimLocationDefinition location = locations[ iLocation ];
                    // Example: locations with difficulties [1, 1, 2]. The first pass visits
                    // indexes 0 and 1, then stops at 2 and saves index 2 and difficulty 2. The
                    // next pass starts there and visits index 2.
                    if ( location.worldDifficultyId != worldAndArchieve.difficulty )
                    {
                        worldAndArchieve.index = iLocation;
                        worldAndArchieve.difficulty = location.worldDifficultyId;
                        worldAndArchieve.hasMoreDifficulties = true;
                        // A restart happens only from the last world, so every world finishes the
                        // current tier before any world moves on to the next one.
                        if ( iWorld == worlds.Count - 1 )
                        {
                            iWorld = -1;
                        }
                        break;
                    }
                    // Cleared once a location of the current tier is reached, so a world whose
                    // remaining locations all match its tier reports no further tiers.
                    worldAndArchieve.hasMoreDifficulties = false;
                    if ( !ignoreUnlockState && !location.IsUnlocked( this ) )
                        continue;
                    var events = location.Events;
                    for ( int iEvent = 0; iEvent < events.Count; iEvent++ )
                    {
                        bool keepLooking = opFunc( events[ iEvent ] as IBlackcombQuestDef );
                        if ( !keepLooking )
                            return;
                    }
                }
            }

        }

        public int GetClearedQuestCount()
        {
            int clearedQuestCount = 0;
            // Counts cleared regular quests in the unlocked worlds and locations of space map 1;
            // the callback always returns true so every quest is visited.
            LoopThroughQuests(quest => {
                if (!BlackcombQuestValidator.IsRegularQuest(quest))
                    return true;
                SimQuestDefinition simQuest = _inventoryClient.SimDataManager.GetTunableObjectOfType( SimDataTypes.Quest, quest.Id ) as SimQuestDefinition;
                clearedQuestCount = simQuest.IsCleared(this) ? clearedQuestCount + 1 : clearedQuestCount;
                return true;
            },1,false);

            // Secret location quests are added without any unlock check, so a cleared secret quest
            // counts even if it is not currently unlocked.
            SimLocationDefinition secretLoc = (SimLocationDefinition)_inventoryClient.SimDataManager.GetTunableObjectOfType(SimDataTypes.Location, GlobalVars.SecretLocationId);
            for (int x = 0; x < secretLoc.Events.Count; x++)
            {
                SimQuestDefinition quest = secretLoc.Events[x] as SimQuestDefinition;
                clearedQuestCount = quest.IsCleared(this) ? clearedQuestCount + 1 : clearedQuestCount;
            }

            return clearedQuestCount;
        }

        /// <summary>
        /// Called when ToDictionary finds two instances with the same definition id. It adds the
        /// instances whose id is not yet in the map and reports each later one together with the
        /// entry it lost to. Entries already in the map win, and Start clears the map first, so
        /// there the first instance in array order is kept.
        /// </summary>
        private void HandleDuplicateQuests(ArgumentException ex, BlackcombQuestDTO[] quests)
        {
            // The map is normally non-null here; this only guards the case where a property setter
            // left it null.
            QuestIntancesByDefId = QuestIntancesByDefId ?? new Dictionary<int, BlackcombQuestDTO>(quests.Length);

            var duplicateMessages = new List<string>();

            foreach (var quest in quests)
            {
                if (!QuestIntancesByDefId.ContainsKey(quest.questDefId))
                {
                    QuestIntancesByDefId[quest.questDefId] = quest;
                    continue;
                }

                var message = new Dictionary<string, BlackcombQuestDTO>
                {
                    {"DUPLICATE", quest},
                    {"SKIPPED", QuestIntancesByDefId[quest.questDefId]}
                };

                duplicateMessages.Add(JSON.Dump(message, EncodeOptions.NoTypeHints));
            }

            // A report is sent only when duplicates were found and a reporter was injected, and it
            // carries the exception text plus the JSON list of duplicate and skipped pairs.
            if (duplicateMessages.Count > 0 && _exceptionReporter != null)
            {
                // We only sent duplicate instances to be logged
                _exceptionReporter.Report(String.Concat(ex.Message, " : ", JSON.Dump(duplicateMessages, EncodeOptions.NoTypeHints)), Environment.StackTrace);
            }
        }
        
        public void Start( StartBlackcombQuestClientResponse resp )
        {
            // Cleared first so that, if duplicates make ToDictionary throw below,
            // HandleDuplicateQuests rebuilds the map from an empty state.
            QuestIntancesByDefId.Clear();

            // Definitions come from static sim data, so they are indexed once; later calls reuse
            // questDefs and QuestDefsByIdAndVersion.
            if ( questDefs.Count == 0 ) 
            {
                questDefs.AddRange( _inventoryClient.SimDataManager.GetAllTunableObjectsOfType( SimDataTypes.Quest ).Values.Cast<IBlackcombQuestDef>() );
                questDefs.AddRange( _inventoryClient.SimDataManager.GetAllTunableObjectsOfType( SimDataTypes.StoryQuest ).Values.Cast<IBlackcombQuestDef>() );
                foreach ( var questDef in questDefs )
                {
                    if ( !QuestDefsByIdAndVersion.ContainsKey( questDef.Id ) )
                    {
                        QuestDefsByIdAndVersion[ questDef.Id ] = new BlackcombIQuestDefVersions( questDef.Id );
                    }
                    QuestDefsByIdAndVersion[ questDef.Id ].AddIQuestDef( questDef );
                }
            }

            // Recomputed on every call, although questDefs is filled only on the first one.
            TotalAvailableSkulls = GetTotalSkullsAvailableCount();
            
            // A null instance list leaves both the cached instances and the cache hash unchanged,
            // and the arrays are rebuilt from what is already stored.
            if ( resp.questInstances != null )
            {
                if ( resp.errorRecovery )
                {
                    // In error recovery the whole stored array is written from the response
                    // instead of being merged entry by entry.
                    _persistentCache.SaveObjectArray( QUESTINSTANCE_CACHE_KEY, resp.questInstances );
                }
                else
                {
                    // Merges the returned instances into the stored ones, keyed by instance id and
                    // compared by change number.
                    _persistentCache.SavePartial( QUESTINSTANCE_CACHE_KEY, resp.questInstances, x=>x.id, (x, y)=> x.changeNumber > y.changeNumber, x=>false );
                }
                _persistentCache.SaveCacheHash(resp.cacheHash);
            }

            // The cache, not the response, is the source of truth, so instances saved by earlier
            // sessions are loaded along with the new ones.
            QuestIntances = _persistentCache.LoadObjectArray<BlackcombQuestDTO>( QUESTINSTANCE_CACHE_KEY ) ?? new BlackcombQuestDTO[]{};

            try
            {
                QuestIntancesByDefId = QuestIntances.ToDictionary( x => x.questDefId, x => x );    
            }
            catch(ArgumentException ex)
            {
                HandleDuplicateQuests(ex, QuestIntances);
            }
        }

        /// <summary>
        /// A null response changes nothing. Like Start, this leaves cachedSkullCount unchanged, so
        /// callers invalidate it themselves after instances change.
        /// </summary>
        public void UpdateCache( BlackcombQuestUpdateOutput resp )
        {
            if(resp != null)
            {
                // Only updates whose status is SUCCESS are merged; failed updates leave the stored
                // instance as it was.
                var updatedQuests = resp.questParamsResp.Where( x => x.status == QuestUpdateParamResponse.SUCCESS ).Select( x => x.questInstance ).ToArray();
                _persistentCache.SavePartial( QUESTINSTANCE_CACHE_KEY, updatedQuests, x=>x.id, (x, y)=> x.changeNumber > y.changeNumber, x=>false );

                var cacheHash = _persistentCache.LoadCacheHash() ?? new Dictionary<string, string>();
                // Records the server's last change number under the instance key so the next
                // StartSystem reports how current the cache is.
                cacheHash[QUESTINSTANCE_CACHE_KEY] = resp.lastCacheChangeNumber.ToString();
                _persistentCache.SaveCacheHash(cacheHash);

                QuestIntances = _persistentCache.LoadObjectArray<BlackcombQuestDTO>(QUESTINSTANCE_CACHE_KEY) ?? new BlackcombQuestDTO[]{};

                try
                {
                    QuestIntancesByDefId = QuestIntances.ToDictionary( x => x.questDefId, x => x );
                }
                catch (ArgumentException ex)
                {
                    HandleDuplicateQuests(ex, QuestIntances);
                }
            }
        }

        /// <summary>
        /// Returns TimeSpan.MaxValue unless the quest is in an event world and an active schedule
        /// whose meta equals the quest id covers the projected server time, which must be set. If
        /// several schedules match, the last one wins.
        /// </summary>
        public TimeSpan GetRemainingTimeForQuest(IBlackcombQuestDef questDef)
        {
            var remainingTime = TimeSpan.MaxValue;
            var serverTime = _serverDateTimeProvider.ProjectedServerTime;

            if (BlackcombQuestValidator.IsEventWorld(questDef))
            {
                var schedules = _scheduleClient.GetActiveEventSchedules();
                foreach (var schedule in schedules)
                {
                    if (schedule.meta == questDef.Id.ToString() && schedule.endTime > serverTime.Value && schedule.startTime <= serverTime.Value)
                    {
                        remainingTime = schedule.endTime - serverTime.Value;
                    }
                }
            }

            return remainingTime;
        }

        /// <summary>
        /// Maps a SECRET_LOCATION_REDIRECT quest to its target through the first redirect mapping
        /// whose questId matches; a quest of another type is logged and returned unchanged.
        /// </summary>
        public SimQuestDefinition GetSecretLocationRedirectQuest(long questId)
        {
            var quest = (SimQuestDefinition)_inventoryClient.SimDataManager.GetTunableObjectOfType(SimDataTypes.Quest, (int)questId);
            if (quest.eventType != EVENT_TYPES.SECRET_LOCATION_REDIRECT)
            {
                GARLETORDebug.LogError(String.Format("Quest id {0} is not of redirect type.", questId));
                return quest;
            }
            var quests = _inventoryClient.SimDataManager.GetAllTunableObjectsOfType(SimDataTypes.QuestRedirectMapping);
            var redirectQuest = quests.Values.Select(x=>x as SimQuestRedirectMappingDefinition).FirstOrDefault(x=>x.questId==questId);
            var secretQuest = (SimQuestDefinition)_inventoryClient.SimDataManager.GetTunableObjectOfType(SimDataTypes.Quest, (int)redirectQuest.targetQuestId);

            return secretQuest;
        }

        /// <summary>
        /// For an inactive quest, returns the time until its next schedule starts, or its own
        /// CooldownTime in seconds when it has no schedule. Example: CooldownTime 3600 gives one
        /// hour. Active quests, null definitions and unscheduled quests with no cooldown give
        /// TimeSpan.MaxValue.
        /// </summary>
        public TimeSpan GetCooldownTimeForQuest(IBlackcombQuestDef questDef)
        {
            var cooldownTime = TimeSpan.MaxValue;

            if (questDef != null && !IsQuestActive(questDef))
            {
                var schedule = GetScheduleForQuest(questDef);
                if (schedule != null)
                {
                    cooldownTime = schedule.startTime - _serverDateTimeProvider.ProjectedServerTime.Value;
                }
                else if (questDef.CooldownTime > 0)
                {
                    cooldownTime = TimeSpan.FromSeconds(questDef.CooldownTime);
                }
            }

            return cooldownTime;
        }

        /// <summary>
        /// A quest counts as active only when its progress reports a SUCCESS start status.
        /// </summary>
        public bool IsQuestActive(IBlackcombQuestDef questDef)
        {
            if (questDef == null)
            {
                return false;
            }

            var progress = GetQuestProgress(questDef.Id);

            if (progress.StartStatus == BlackcombQuestStartOutput.QuestStartStatus.SUCCESS)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A null definition counts as not ready. Otherwise only an active cooldown or a start
        /// outside the schedule window counts.
        /// </summary>
        public bool IsQuestNotYetReady(IBlackcombQuestDef questDef)
        {
            if (questDef == null)
            {
                return true;
            }

            var progress = GetQuestProgress(questDef.Id);

            if (progress.StartStatus == BlackcombQuestStartOutput.QuestStartStatus.FAILED_LOCKED_COOLDOWN_ACTIVE ||
                progress.StartStatus == BlackcombQuestStartOutput.QuestStartStatus.FAILED_SCHEDULE_INVALID_WINDOW)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only quests with a positive EventType are scheduled. It picks the earliest-starting
        /// schedule, among those not yet ended, whose meta parses to the quest id.
        /// </summary>
        public EventScheduleDTO GetScheduleForQuest(IBlackcombQuestDef questDef)
        {
            EventScheduleDTO schedule = null;

            if (questDef != null && questDef.EventType > 0)
            {
                var serverTime = _serverDateTimeProvider.ProjectedServerTime.Value;
                var schedules = _scheduleClient.GetEventSchedules();
                if (schedules != null)
                {
                    try
                    {
                        // If any meta fails int.Parse or no schedule matches (First throws), the
                        // empty catch leaves schedule null.
                        schedule = schedules.Where(x => int.Parse(x.meta) == questDef.Id).Where(x => x.endTime > serverTime).OrderBy(x =>x.startTime).First();
                    }
                    catch
                    {
                    }
                }
            }

            return schedule;
        }

        public BlackcombQuestProgress GetQuestProgress( int questId )
        {
            BlackcombQuestDTO quest = null;
            QuestIntancesByDefId.TryGetValue( questId, out quest );

            BlackcombIQuestDefVersions questDefVersions = null;
            QuestDefsByIdAndVersion.TryGetValue( questId, out questDefVersions );

            // Uses the definition version the instance was played on; a quest without an instance
            // falls back to the newest version. Null when no definition with this id was indexed.
            IBlackcombQuestDef questDef = questDefVersions == null ? null : quest != null ? questDefVersions.GetVersion(quest.questDefVersion) : questDefVersions.GetLastVersion();
            if ( questDef == null )
            {
                GARLETORDebug.LogError( "Tried to get a quest(" + questId + ") which wasn't found." );
                return null;
            }

            // A redirect placeholder is swapped for its secret location target, and the instance
            // is looked up again under the target's id, so the returned progress describes the
            // target quest.
            if (BlackcombQuestValidator.IsRedirectQuest(questDef))
            {
                //This is a hack to get a redirected quest 
                questDef = GetSecretLocationRedirectQuest(questDef.Id);
                QuestIntancesByDefId.TryGetValue((int)questDef.Id, out quest);
            }

            var schedule = GetScheduleForQuest(questDef);

            return new BlackcombQuestProgress( questDef, quest, schedule, _dateTimeProvider, _serverDateTimeProvider );
        }
        
        /// <summary>
        /// Logs, but carries on, when Start has not indexed any definitions. The list has one entry
        /// per id, in order, with null for ids that have no definition.
        /// </summary>
        public List<BlackcombQuestProgress> GetQuestsProgress(int[] questIds)
        {
            if ( QuestDefsByIdAndVersion.Count == 0 )
            {
                GARLETORDebug.LogError( "You must start the quest system before getting quest progress or completed rules." );
            }
            List<BlackcombQuestProgress> questsProgress = new List<BlackcombQuestProgress>();
            for ( int i=0; i< questIds.Length; i++) 
			{
				int questId = questIds[ i ];
                questsProgress.Add( GetQuestProgress( questId ) );
			}
			return questsProgress;
		}

        /// <summary>
        /// Builds progress only for quests that have an instance, skipping redirect placeholders
        /// because their target quest is tracked under its own definition id.
        /// </summary>
        public List<BlackcombQuestProgress> GetQuestsProgress()
        {
            var questsProgress = new List<BlackcombQuestProgress>();
            foreach ( var entry in QuestIntancesByDefId )
            {
                BlackcombIQuestDefVersions questDefVersions = null;
                QuestDefsByIdAndVersion.TryGetValue(entry.Value.questDefId, out questDefVersions);

                // Throws if the instance's definition id is not indexed, since questDefVersions is
                // then null.
                IBlackcombQuestDef questDef = questDefVersions.GetVersion(entry.Value.questDefVersion);
                //We don't want to get or track the mirror(placeholder) questDef which is triggered by the SimQuestDefinition.SECRET_LOCATION_REDIRECT
                //The actual questDef will be tracked based on the mapping ruleset with a different questDefId 
                if (questDef is SimQuestDefinition && BlackcombQuestValidator.IsRedirectQuest((SimQuestDefinition)questDef))
                {
                    continue;
                }

                questsProgress.Add( GetQuestProgress( entry.Key ) );
            }
            return questsProgress;
        }
        #endregion

		public bool IsCleared(params int[] questIds) 
		{
			return AreQuestsClear(questIds);
		}

		public bool AreQuestsClear(int[] questIds) 
		{
            // All returns true on an empty sequence, so an empty id array counts as cleared.
            return GetQuestsProgress( questIds ).All( x=>x.IsCleared );
		}

		public bool IsComplete(int[] questIds) 
		{
			return AreQuestsComplete(questIds);
		}

		public bool AreQuestsComplete(int[] questIds) 
		{
			var quests = GetQuestsProgress(questIds);
            // Unlike AreQuestsClear, an empty id array gives false because of the Count check.
            return quests.Count > 0 && quests.All(x => x.IsComplete);
		}

        /// <summary>
        /// Forces the next SkullCount call to recount from the current instances.
        /// </summary>
        public void InvalidateCachedSkullCount()
        {
            cachedSkullCount = Int32.MinValue;
        }

		/// <summary>
		/// Counts one skull for each objective met on every non-expired quest with an instance, so
		/// each quest adds 0 to 3. Example: objectives 1 and 3 met gives 2. The result is cached
		/// until InvalidateCachedSkullCount is called.
		/// </summary>
		public int SkullCount()
		{
            if ( cachedSkullCount != Int32.MinValue )
            {
                return cachedSkullCount;
            }

            int skullCount = 0;
            var questsProgress = GetQuestsProgress( );
            if(questsProgress.Count > 0)
            {
                for ( int i=0; i< questsProgress.Count; i++) 
                {
                    if (BlackcombQuestValidator.IsExpiredQuest(questsProgress[i].QuestDef))
                        continue;
                    var progress = questsProgress[ i ];
                    if ( progress.Instance.objective1Met )
                    {
                        skullCount++;
                    }
                    if ( progress.Instance.objective2Met )
                    {
                        skullCount++;
                    }
                    if ( progress.Instance.objective3Met )
                    {
                        skullCount++;
                    }
                }               
            }

            cachedSkullCount = skullCount;
			return cachedSkullCount;
		}

		public bool SkullCountPassed(int requiredValue)
		{
			var skullCount = SkullCount();
			return skullCount >= requiredValue;
		}

        public void GetObjectives( int questId, out bool obj1, out bool obj2, out bool obj3  )
        {
            BlackcombQuestProgress questProgress = GetQuestProgress( questId );
            if ( questProgress != null )
            {
                obj1 = questProgress.Objective1Complete;
                obj2 = questProgress.Objective2Complete;
                obj3 = questProgress.Objective3Complete;
            }
            else
            {
                obj1 = obj2 = obj3 = false;
            }
        }

        /// <summary>
        /// Despite its bool-like name, returns the required skull count: the first argument of the
        /// first Skulls unlock function that has arguments, or -1 when there is none.
        /// </summary>
        public int IsLockedBySkullCount( List< ProgressionFunctionInfo > progressionInfo )
        {
            if ( progressionInfo != null )
            {
                int count = progressionInfo.Count;
                for ( int i = 0; i < count; ++i )
                {
                    ProgressionFunctionInfo funcInfo = progressionInfo[ i ];
                    if ( funcInfo.funcType == (int)SimUnlockCondition.FunctionTypes.Skulls && funcInfo.args != null && funcInfo.args.Count > 0 )
                    {
                        return funcInfo.args[ 0 ];
                    }
                }
            }
            return -1;
        }
		
		/// <summary>
		/// Counts all the available skulls in all the apps(excluding filler APPs) (main campaign and bonus )
		/// </summary>
		/// <returns>The count.</returns>
		private int GetTotalSkullsAvailableCount()
		{
			// Example: 10 story and 5 bonus campaign entries give 15 × 3 = 45. Each entry in
			// questDefs is counted, so a quest indexed under several versions adds three skulls
			// per version.
			int totalQuests = 0;
			for(int i = 0; i < questDefs.Count; i++)
			{
				if (questDefs[i].EventType == blackcomb.common.services.quest.BlackcombQuestEventType.STORY_CAMPAIGN
				||  questDefs[i].EventType == blackcomb.common.services.quest.BlackcombQuestEventType.BONUS_CAMPAIGN)
				{
					totalQuests += SKULLS_PER_CAMPAIGN_QUEST;
				}
			}
			
			return totalQuests;
		}

        /// <summary>
        /// Returns 0 when the quest has no definition; otherwise the progress is looked up a second
        /// time to read the play count.
        /// </summary>
        public int NumberOfPlays(int questId)
        {
            BlackcombQuestProgress questProgress = GetQuestProgress(questId);
            if (questProgress != null)
            {
                return GetQuestProgress(questId).NumberOfPlays;
            }
            
            return 0;
            
        }

        /// <summary>
        /// Returns the first quest in the secret location's event order that is not currentQuest
        /// and is both unlocked and active.
        /// </summary>
        public bool NextUnlockedSecret(SimLocationDefinition secretLocation, SimQuestDefinition currentQuest, out SimQuestDefinition nextQuest)
        {
            for ( int index = 0; index < secretLocation.Events.Count; index++ ) 
            {
                SimQuestDefinition quest = secretLocation.Events[ index ] as SimQuestDefinition;
                if ( quest != currentQuest && quest.IsUnlocked( this ) && IsQuestActive( quest ) )
                {
                    nextQuest = quest;
                    return true;
                }
            }
            nextQuest = null;
            return false;
        }

        /// <summary>
        /// The first secret location quest, in event order, that is unlocked but not yet cleared;
        /// null if none.
        /// </summary>
        public SimQuestDefinition GetFirstUnclearedSecretLocation()
        {
            SimQuestDefinition secretQuest = null;
            LoopThroughSecretLocationQuests((quest, i) =>
            {
                if (quest.IsUnlocked(this) && !quest.IsCleared(this))
                {
                    secretQuest = quest;
                    return true;
                }
                return false;
            });
            return secretQuest;
        }

        /// <summary>
        /// The first unlocked quest in event order, so despite the variable name it is the earliest
        /// unlocked quest, not the highest.
        /// </summary>
        public SimQuestDefinition GetFirstUnlockedSecretLocation()
        {
            SimQuestDefinition highestUnlocked = null;
            LoopThroughSecretLocationQuests((quest, i) =>
            {
                if (quest.IsUnlocked(this))
                {
                    highestUnlocked = quest;
                    return true;
                }
                return false;
            });
            return highestUnlocked;
        }

        /// <summary>
        /// Assumes the following quest has id activequestId + 1; for example 105 checks 106.
        /// Returns null when that quest is still locked.
        /// </summary>
        public SimQuestDefinition GetNextUnlockedQuest(int activequestId)
        {
            int nextQuestId = activequestId + 1;
            SimQuestDefinition nextQuest = _inventoryClient.SimDataManager.GetTunableObjectOfType(SimDataTypes.Quest, nextQuestId) as SimQuestDefinition;
            if (nextQuest.IsUnlocked(this))
            {
                return nextQuest;
            }
            return null;
        }

        /// <summary>
        /// Returns the first visible, unlocked location whose first event is not cleared, judging
        /// each location by Events[0] only.
        /// </summary>
        public SimLocationDefinition GetFirstUnclearedLocation(List<SimLocationDefinition> locations)
        {
            foreach (SimLocationDefinition location in locations)
            {
                if (location.IsVisible(this) && location.IsUnlocked(this))
                {
                    SimQuestDefinition quest = location.Events[0] as SimQuestDefinition;
                    if (!quest.IsCleared(this))
                    {
                        return location;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Removes only the stored instances; the in-memory arrays keep their contents until Start
        /// or UpdateCache reloads from the cache.
        /// </summary>
        public void DeleteCacheEntriesFromDisk()
        {
            _persistentCache.DeleteEntry(QUESTINSTANCE_CACHE_KEY);
        }
    }
}

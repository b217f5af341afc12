/*
 * Runs the client side of a match against the server. It builds requests to start a match, end it,
 * start and end a story or achievement quest in one call, report a match error, revive and start a
 * multiplayer match, and on success it passes the response data to the quest, inventory,
 * challenge, player and notification clients. Before sending, it records the starting character XP
 * and quest star objectives in MatchStartInfo, and the end handler compares them with the
 * objectives after the match to fill MatchEndInfo. Each request chains a quest-cache handler and
 * then a handler for everything else, and either one can recover from a deserialization failure by
 * clearing the affected disk cache and resyncing. End requests that fail are kept in an on-disk
 * escrow keyed by match id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Lornetro;
using blackcomb.client.services.asyncpvp;
using blackcomb.client.services.challenges;
using blackcomb.common.services.challenges;
using blackcomb.common.services.inventory;
using blackcomb.common.services.loot;
using blackcomb.common.services.match;
using blackcomb.common.services.players;
using blackcomb.common.services.quest;
using blackcomb.common.services.teamdecks;
using blackcomb.common.services.tutorial;
using online.client.bootstrap;
using online.client.cache;
using online.client.services.itemtx;
using online.common.bootstrap.errorreporting;
using online.common.services;
using online.common.services.itemtx;
using online.common.services.matches;
using UnityEngine;

namespace blackcomb.client.services.match
{
    /// <summary>
    /// Per-match state lives in this instance and carries across calls. The start methods clear
    /// LootTableOutput and ItemTxResponse, the end handler fills them, and ServerResponse moves
    /// from Pending to Success or Failure.
    /// </summary>
    public class BlackcombMatchClient : AbstractServiceClient
    {
        /// <summary>
        /// Cache key under which _clientCache saves the escrow array of end requests that failed.
        /// </summary>
        private const string MATCH_END_ESCROW_KEY = "MatchEndEscrow";

        private readonly ItemTxClient _itemTxClient;
        private readonly BlackcombPlayerClient _playerClient;
        private readonly BlackcombQuestClient _questClient;
        private readonly BlackcombInGameNotificationsClient _blackcombInGameNotificationsClient;
        private readonly ChallengesClient _challengesClient;
        private readonly ClientCache _clientCache;
        private readonly BlackcombAPVPClient _blackcombApvpClient;
        private readonly IExceptionReporter _exceptionReporter;
        /// <summary>
        /// Loot output of the most recent successful match end; set back to null whenever a new
        /// start or combined quest request is built.
        /// </summary>
        public LootTableEvaluatorOutput LootTableOutput;
        /// <summary>
        /// Player DTO from the last end response. It is held until UpdatePlayerAfterMatchEnd
        /// applies it, and an end response with no player leaves any earlier held value in place.
        /// </summary>
        private BlackcombPlayerDTO _playerDTOcache = null;

        /// <summary>
        /// The match subdirectory that LoadEscrow checks for and DeleteEscrow removes.
        /// </summary>
        private readonly string _cachePath;
        /// <summary>
        /// Root directory, also used to open the separate "Serialization" cache during quest
        /// recovery.
        /// </summary>
        private readonly string _cacheRootPath;

        /// <summary>
        /// Set only through SetMatchStartDTO. The combined quest requests set it to null, so escrow
        /// clean-up at match end runs only after a successful StartMatch.
        /// </summary>
        public BlackcombMatchStartDto MatchStartDTO { get; private set; }

        /// <summary>
        /// May be null; SetStartQuestProgress then returns early and leaves star state from an
        /// earlier match untouched.
        /// </summary>
        public SimDataManager SimDataManager { get; set; }

        public MatchStartInfo MatchStartInfo { get; private set; }

        public MatchEndInfo MatchEndInfo { get; private set; }
        /// <summary>
        /// StartMatch sets Pending, MatchEndSuccessHandler sets Success and MatchEndFailureHandler
        /// sets Failure; only EndMatch wires in the failure handler.
        /// </summary>
        public ServerResponseState ServerResponse { get; set; }

        public ItemTxResponse ItemTxResponse { get; private set; }

        // Rentals by iid!! stay consient as iids also used for deck/squads
        public Dictionary<long, UserInfo> trooperRentals { get; private set; }

        /// <summary>
        /// The match cache is scoped to the authenticated user id and rooted at pathToCache.
        /// MatchStartInfo and MatchEndInfo are created once here and then changed in place for
        /// every later match.
        /// </summary>
        public BlackcombMatchClient(RequestFactory requestFactory, ItemTxClient itemTxClient, BlackcombPlayerClient playerClient, BlackcombInGameNotificationsClient blackcombNotificationsClient, BlackcombQuestClient questClient, ChallengesClient challengesClient, BlackcombAPVPClient apvpClient, String pathToCache,IExceptionReporter exceptionReporter)
            : base(requestFactory)
        {
            _itemTxClient = itemTxClient;
            _playerClient = playerClient;
            _questClient = questClient;
            _blackcombInGameNotificationsClient = blackcombNotificationsClient;
            _challengesClient = challengesClient;
            _cacheRootPath = pathToCache;
            _cachePath = Path.Combine(pathToCache, ClientCache.GetSerializationPathForDirectory("Match"));
            _clientCache = new ClientCache(requestFactory.authenticator.userId, _cachePath,exceptionReporter);
            _blackcombApvpClient = apvpClient;
            _exceptionReporter = exceptionReporter;

            MatchStartInfo = new MatchStartInfo();
            MatchEndInfo = new MatchEndInfo();
        }

        /// <param name="completedTutorialIds">ClientTutorialData.instance.GetMatchStartCompletedMetas()</param>
        public IServiceRequest<BlackcombMatchStartResponse> StartMatch(long questId, BlackcombPartyDTO party, int[] completedTutorialIds = null, BlackcombUpdateTeamDecksRequest updateTeamDeckReq = null, RentalTrooperDTO[] troopers = null, Dictionary<string, string> trooperMetas = null)
        {
            var reqDto = new BlackcombMatchStartRequest
            {
                questId = questId,
                party = party,
                updateTeamDeckReq = updateTeamDeckReq,
                tutorialDTO = new BlackcombTutorialDTO {completedTutorialIds = completedTutorialIds},
                troopers = troopers,
                trooperMetas = trooperMetas,
            };

            // Precondition: updateTeamDeckReq must be non-null and its updatedTeamDecks must
            // contain defaultDeckId, because the default deck is read here to snapshot its
            // members' starting XP.
            var teamDeck = updateTeamDeckReq.updatedTeamDecks[updateTeamDeckReq.defaultDeckId];
            SetPartyStartXp(teamDeck);

            if (SimDataManager != null)
            {
                SetStartQuestProgress(questId);
            }

            // Clears results left from the previous match so that a caller polling these values
            // sees null until the new end response arrives.
            LootTableOutput = null;
            ItemTxResponse = null;
            ServerResponse = ServerResponseState.Pending;
            // Success handlers run in order, so the quest cache is updated from
            // questProgressOutput before OnMatchStartSuccess applies the rest of the response.
            return CreatePostServiceRequest<BlackcombMatchStartRequest, BlackcombMatchStartResponse>()
                .WithPostBody(reqDto)
                .WithSuccessHandler((resp) =>
                {  
                    _questClient.UpdateCache(resp.questProgressOutput);
                }, (resp, ex) =>
                {
                    // Only the custom serializer's DeserializationException is handled; returning
                    // false for any other exception leaves it to the request pipeline.
                    var validException = ShouldHandleException(ex);
                    if(!validException) 
                    {
                        return false;
                    }
                    // A stack trace that names the quest DTO type marks the failure as quest data,
                    // which is recovered by wiping the quest caches; returning true reports the
                    // exception as handled.
                    if(ex.StackTrace.Contains(typeof(BlackcombQuestDTO).Name))
                    {
                        QuestDeserializationExceptionHandler(ex, "Match.StartMatch.Quests");
                        return true;
                    }
                    return false;
                })
                .WithSuccessHandler(OnMatchStartSuccess, (resp, ex) =>
                {
                    var validException = ShouldHandleException(ex);
                    if(!validException) 
                    {
                        return false;
                    }
                    // An inventory item failure triggers a full inventory resync, after which
                    // OnMatchStartSuccess is replayed with the same response object.
                    if(ex.StackTrace.Contains(typeof(ItemInstanceDTO).Name))
                    {
                               InventoryDeserializationExceptionHelper(ex, "Match.StartMatch.InventoryDeserialization", 
                        () =>
                        {
                            OnMatchStartSuccess(resp);
                        });
                        return true;
                    }
                    return false;
                });
        }

        /// <summary>
        /// Compares the exact runtime type, so a subclass of DeserializationException is not
        /// treated as handled.
        /// </summary>
        private bool ShouldHandleException(Exception ex)
        {
            Type exEx = ex.GetType();
            return exEx == typeof(DordaLia.CustomSerializerUtils.DeserializationException);

        }

        /// <summary>
        /// Deletes the quest client's disk cache and the QuestCacheData entry in the Serialization
        /// cache, reports the error and restarts the quest system. The tag is followed directly by
        /// the type name, for example "Match.EndMatch.QuestsDeserializationException|" followed by
        /// the exception text.
        /// </summary>
        private void QuestDeserializationExceptionHandler(Exception ex,String tag)
        {
             _questClient.DeleteCacheEntriesFromDisk();
             var serializationClientCache = new ClientCache(requestFactory.authenticator.userId, Path.Combine(_cacheRootPath, ClientCache.GetSerializationPathForDirectory("Serialization")), _exceptionReporter);
             serializationClientCache.DeleteEntry("QuestCacheData");     
             StringBuilder reportMsg = new StringBuilder().Append(tag)
                .Append(ex.GetType().Name).Append("|")
                .Append(ex);
             _exceptionReporter.Report(reportMsg.ToString(),ex.StackTrace);
             _questClient.StartSystem().Execute(120f);
        }
     
        /// <summary>
        /// Reports the error, deletes the cached item instances from disk and restarts the item
        /// transaction system. onResyncComplete runs only if that restart succeeds, and a null
        /// callback is skipped.
        /// </summary>
        private void InventoryDeserializationExceptionHelper(Exception ex, String tag, Action onResyncComplete)
        {
                StringBuilder reportMsg = new StringBuilder().Append(tag)
                .Append(ex.GetType().Name).Append("|")
                .Append(ex);
                _exceptionReporter.Report(reportMsg.ToString(),ex.StackTrace);
                // delete iic's and start/restart sys resync to get entire inventory
                _itemTxClient.DeleteItemInstancesFromDisk();
                _itemTxClient.Start().WithSuccessHandler((startResp) =>
                {
                    if(onResyncComplete != null)
                    {
                        onResyncComplete();
                    }
                }).Execute(120f);
        }

        /// <summary>
        /// A result other than SUCCESS returns before any cache is touched, which leaves
        /// MatchStartDTO as it was.
        /// </summary>
        private void OnMatchStartSuccess(BlackcombMatchStartResponse resp)
        {
            if (resp.result != BlackcombMatchStartResponse.Result.SUCCESS)
                return;

            if (resp.itemTxOutput != null)
            {
                // The inventory update is skipped when the server sends no item transaction
                // output.
                _itemTxClient.UpdateUserCache(resp.itemTxOutput);
            }

            _challengesClient.UpdateChallengeData(resp.challengeResponse);

            _playerClient.Update(resp.player);

            // Active modifiers are resolved against SimDataManager as it is at the time the
            // response arrives.
            MatchStartInfo.activeModifiers = new SimModifierHelper(SimDataManager, resp.activeModifiers);

            // Stored last; its matchId is what MatchEndSuccessHandler later uses to remove this
            // match from the escrow.
            SetMatchStartDTO(resp.matchDto);
        }

        /// <param name="completedTutorialIds">ClientTutorialData.instance.GetMatchStartCompletedMetas()</param>
        public IServiceRequest<BlackcombMatchStartAndEndResponse> EndStoryQuest(int storyQuestId, int[] completedTutorialIds = null)
        {
                // Starts and ends the story quest in a single request with an empty party, so no
                // team deck XP snapshot is taken.
                LootTableOutput = null;
                ItemTxResponse = null;

                // Star objectives are snapshotted before the request so the end handler can tell
                // newly earned stars from stars earned earlier.
                SetStartQuestProgress(storyQuestId);
                var reqDto = new BlackcombMatchStartAndEndRequest()
                {
                    startRequest = new BlackcombMatchStartRequest{ questId = storyQuestId, party = new BlackcombPartyDTO() },
                    endRequest = new BlackcombMatchEndRequest{ questId = storyQuestId, tutorialDTO = new BlackcombTutorialDTO {completedTutorialIds = completedTutorialIds} }
                };

                // With no match DTO, the end handler skips escrow removal for this combined
                // request.
                SetMatchStartDTO(null);
                return CreatePostServiceRequest<BlackcombMatchStartAndEndRequest, BlackcombMatchStartAndEndResponse>()
                    .WithPostBody(reqDto)
                .WithSuccessHandler((resp) =>
                {
                    _questClient.UpdateCache(resp.endResponse.questUpdateResponse);
                }, (resp, ex) =>
                {       
                    // This handler accepts only JsonFx JsonDeserializationException, not the
                    // custom serializer exception that the other handlers check for.
                    if(ex.GetType() != typeof(JsonFx.Json.JsonDeserializationException))
                    {
                        return false;
                    }
                    if (ex.StackTrace.Contains(typeof(BlackcombQuestDTO).Name))
                    {
                        QuestDeserializationExceptionHandler(ex, "Match.EndStoryMatch.Quests");
                        return true;
                    }
                    return false;
                })
                    .WithSuccessHandler((resp) =>
                    {
                        // Only the end half of the combined response goes through the shared end
                        // handler; the start half is not applied to any client here.
                        MatchEndSuccessHandler(resp.endResponse);
                    }, (resp, ex) =>
                {
                   var validException = ShouldHandleException(ex);
                        if (!validException)
                        {
                            return false; 
                        }
                        if (ex.StackTrace.Contains(typeof(ItemInstanceDTO).Name))
                        {
                               // After the inventory resync, the end handler is replayed with the
                               // same response.
                               InventoryDeserializationExceptionHelper(ex, "Match.EndStoryMatch.InventoryDeserialization", 
                                () =>
                                {
                                    MatchEndSuccessHandler(resp.endResponse);
                                });
                            return true;
                        }
                        return false;
                });
        }

        /// <param name="completedTutorialIds">ClientTutorialData.instance.GetMatchStartCompletedMetas()</param>
        public IServiceRequest<BlackcombMatchStartAndEndResponse> EndAchievementQuest(int questId, int[] completedTutorialIds = null)
        {
                // Same flow as EndStoryQuest, except the start request carries no party and both
                // handlers check for the custom serializer exception.
                LootTableOutput = null;
                ItemTxResponse = null;

                SetStartQuestProgress(questId);
                var reqDto = new BlackcombMatchStartAndEndRequest()
                {
                    startRequest = new BlackcombMatchStartRequest{ questId = questId },
                    endRequest = new BlackcombMatchEndRequest{ questId = questId, tutorialDTO = new BlackcombTutorialDTO {completedTutorialIds = completedTutorialIds} }
                };

                SetMatchStartDTO(null);
                return CreatePostServiceRequest<BlackcombMatchStartAndEndRequest, BlackcombMatchStartAndEndResponse>()
                    .WithPostBody(reqDto)
                .WithSuccessHandler((resp) =>
                {
                    _questClient.UpdateCache(resp.endResponse.questUpdateResponse);
                }, (resp, ex) =>
                {
                    var validException = ShouldHandleException(ex);
                        if (!validException)
                        {
                            return false;
                        }
                        if(ex.StackTrace.Contains(typeof(BlackcombQuestDTO).Name))
                        {
                            QuestDeserializationExceptionHandler(ex, "Match.EndAchievmentQuests.Quests");
                            return true;
                        }
                        return false;
                })
                         .WithSuccessHandler((resp) =>
                        {
                            MatchEndSuccessHandler(resp.endResponse);
                        }, (resp, ex) =>
                        {
                        var validException = ShouldHandleException(ex);
                        if (!validException)
                        {
                            return false; 
                        }
                        if (ex.StackTrace.Contains(typeof(ItemInstanceDTO).Name))
                        {
                               InventoryDeserializationExceptionHelper(ex, "Match.EndAchievmentQuest.InventoryDeserialization", 
                                () =>
                                {
                                    MatchEndSuccessHandler(resp.endResponse);
                                });
                            return true;
                        }
                        return false;
                });
        }
        
        public IServiceRequest<BlackcombMatchEndResponse> EndMatch(MatchEndParameters parms)
        {
            // The binary command log is sent as Base64 text inside the request body.
            var commandLogString = Convert.ToBase64String(parms.commandLogData);
            // Each trooper id is converted with Convert.ToInt64, and a value it cannot convert
            // throws before any request is built.
            var trooperUserIds = new long[parms.trooperUserIds.Length];
            for(int i = 0; i < trooperUserIds.Length; ++i)
            {
                trooperUserIds[i] = Convert.ToInt64(parms.trooperUserIds[i]);
            }

            var body = new BlackcombMatchEndRequest()
            {
                matchId = parms.matchId,
                matchOutcome = parms.matchOutcome,
                commandLogString = commandLogString,
                lastFrameHash = parms.hash,
                frameCount = parms.frameCount,
                usedSkills = parms.usedSkills,
                scenarioQuestId = parms.scenarioQuestId,
                allSurvive = parms.allSurvive,
                playerStats = new[] { new SubmitMatchReportRequest.PlayerStat { userId = parms.userId, outcome = parms.matchOutcome, stats = parms.stats } },
                tutorialDTO = new BlackcombTutorialDTO { completedTutorialIds = parms.completedTutorialIds },
                trooperUserIds = trooperUserIds
            };

            // The array is sized to the map's Count so CopyTo fills it exactly; the order of kills
            // follows the dictionary's enumeration order.
            body.killedEnemies = new SimBattleReport.KilledEnemyReport[parms.battleReport.killedEnemyIdToReportMap.Count];
            parms.battleReport.killedEnemyIdToReportMap.Values.CopyTo(body.killedEnemies, 0);

            return CreatePostServiceRequest<BlackcombMatchEndRequest, BlackcombMatchEndResponse>()
                .WithPostBody(body)
                .WithSuccessHandler(resp =>
                {
                    _questClient.UpdateCache(resp.questUpdateResponse);
                }, (resp, ex) =>
                {
                    var validException = ShouldHandleException(ex);
                    if(!validException) 
                    {
                        return false;
                    }
                    if(ex.StackTrace.Contains(typeof(BlackcombQuestDTO).Name))
                    {
                        QuestDeserializationExceptionHandler(ex, "Match.EndMatch.Quests");
                        return true;
                    }
                    return false;
                })
                .WithSuccessHandler(MatchEndSuccessHandler, (resp, ex) =>
                {
                    var validException = ShouldHandleException(ex);
                    if(!validException) 
                    {
                        return false;
                    }
                    if(ex.StackTrace.Contains(typeof(ItemInstanceDTO).Name))
                    {
                        InventoryDeserializationExceptionHelper(ex, "Match.EndMatch.InventoryDeserialization", 
                        () =>
                        {
                            MatchEndSuccessHandler(resp);
                        });
                        return true;
                    }
                    return false;
                })
                .WithFailureHandler((failedReq, reason, desc) => 
                {
                    AddToEscrow(body);
                    return MatchEndFailureHandler(failedReq, reason, desc);
                });
        }

        /// <summary>
        /// Applies an end response. It updates the async PvP history count, stores rewards and
        /// loot, builds star and talisman results, pushes item deltas and challenge data, removes
        /// the match from the escrow and marks Success.
        /// </summary>
        private void MatchEndSuccessHandler(BlackcombMatchEndResponse resp)
        {
            _blackcombApvpClient.CacheHistoryCount(resp.asyncPvpNewHistoryCount);

            if (!string.IsNullOrEmpty(resp.errorString))
            {
                GARLETORDebug.LogError (string.Format ("Match End Response has a error. Details:{0}", resp.errorString));
            }

            if (resp.rewards != null)
            {
                _itemTxClient.UpdateUserCache(resp.rewards);
            }
            // The player update is deferred and is applied only when UpdatePlayerAfterMatchEnd is
            // called.
            if (resp.player != null)
                _playerDTOcache = resp.player;

            LootTableOutput = resp.lootOutput;
            ItemTxResponse = resp.rewards;

            // lootOutput is read without a null check, so a successful end response must always
            // carry loot output.
            if (!resp.lootOutput.Result.IsSuccessOrWarning())
            {
                GARLETORDebug.LogError (string.Format ("Match End Response:Item Response Has a Error Message. Details:{0}", resp.lootOutput.ErrorString));
            }

            // Collects every changed item with slot id 1003 across all transaction outputs; with
            // no rewards the list is empty, not null.
            var talismanEffects = new List<ItemInstanceDTO>();
            if (resp.rewards != null)
                foreach (var txOput in resp.rewards.txOutput.txInstanceOutputs)
                    foreach (var itemDTO in txOput.itemsChanged)
                        if (itemDTO.itemSlot_id == 1003L)
                            talismanEffects.Add(itemDTO);
            MatchEndInfo.talismansGained = talismanEffects;

            // quest is set only when SetStartQuestProgress found a quest definition, so matches
            // without one produce no star results.
            if (MatchStartInfo.quest != null)
            {
                bool star1, star2, star3;
                _questClient.GetObjectives(MatchStartInfo.quest.id, out star1, out star2, out star3);
                UpdateStarRatings(MatchStartInfo.completedQuestStar1, star1, MatchStartInfo.quest.star1Reward, 0);
                UpdateStarRatings(MatchStartInfo.completedQuestStar2, star2, MatchStartInfo.quest.star2Reward, 1);
                UpdateStarRatings(MatchStartInfo.completedQuestStar3, star3, MatchStartInfo.quest.star3Reward, 2);
                // Results are added in star order 0, 1, 2 and then sorted with
                // StarRewardResultSorter.
                MatchEndInfo.StarRewards.Sort(StarRewardResultSorter.Instance);
            }

            if (resp.rewards != null)
            {
                // Single() throws unless the rewards contain exactly one transaction instance
                // output.
                var result = resp.rewards.txOutput.txInstanceOutputs.Single();
                var itemDeltas = result.itemDeltas;
                if(itemDeltas != null) 
                {
                    _blackcombInGameNotificationsClient.UpdateItemDeltas(itemDeltas);
                }
            }

            _challengesClient.UpdateChallengeData(resp.challengeResponse);

            // Removes every escrowed request with this match's id, because the server has now
            // accepted the end for it.
            if(MatchStartDTO != null)
            {
                var escrow = LoadEscrow();
                escrow.RemoveAll(x => x.matchId == this.MatchStartDTO.matchId);
                UpdateEscrow(escrow);
            }

            ServerResponse = ServerResponseState.Success;
        }

        /// <summary>
        /// Applies the held player DTO only once; calling it again without a new end response does
        /// nothing.
        /// </summary>
        public void UpdatePlayerAfterMatchEnd()
        {
            if (_playerDTOcache != null)
            {
                _playerClient.Update(_playerDTOcache);
                _playerDTOcache = null;
            }
        }

        /// <summary>
        /// For example, a start state of false, an end state of true and a reward of 0 give
        /// NewlyUnlocked with a value of 1. A start state of true gives PreviouslyUnlocked with the
        /// reward unchanged, and false for both gives Locked with the reward unchanged.
        /// </summary>
        private void UpdateStarRatings(bool startState, bool endState, int rewardValue, int index)
        {
            var starState = StarRewardState.Locked;
            if (startState)
            {
                starState = StarRewardState.PreviouslyUnlocked;
            }
            else if (!startState && endState)
            {
                starState = StarRewardState.NewlyUnlocked;

                // star 1 doesn't have a reward value and is defaulted to 1
                rewardValue = (rewardValue == 0) ? 1 : rewardValue;
            }

            MatchEndInfo.StarRewards.Add(new StarRewardResult
            {
                Index = index,
                State = starState,
                Value = rewardValue
            });
        }

        /// <summary>
        /// Logs the reason, with the description when there is one, sets ServerResponse to Failure
        /// and always returns false.
        /// </summary>
        private bool MatchEndFailureHandler(IRequestInfo failedRequest, int reason, string description = null)
        {
            if (description != null)
            {
                GARLETORDebug.LogError(string.Format("Match End Request has failed. result:{0}, reason:{1}", reason, description));
            }
            else
            {
                GARLETORDebug.LogError(string.Format("Match End Request has failed. result:{0}", reason));
            }

            ServerResponse = ServerResponseState.Failure;

            return false;
        }


        /// <summary>
        /// Sends the command log, last frame hash and frame count for a match; no handlers are
        /// attached and no match state is changed.
        /// </summary>
        public IServiceRequest<BlackcombMatchErrorResponse> MatchError(string userId, long matchId, byte[] commandLogData, ulong hash, int frameCount)
        {
            var commandLogString = Convert.ToBase64String(commandLogData);

            var body = new BlackcombMatchErrorRequest()
            {
                matchId = matchId,
                commandLogString = commandLogString,
                lastFrameHash = hash,
                frameCount = frameCount
            };

            return CreatePostServiceRequest<BlackcombMatchErrorRequest, BlackcombMatchErrorResponse>()
                .WithPostBody(body);
        }


        /// <summary>
        /// Multiplayer overload of StartMatch; unlike the quest overload, it attaches no handlers
        /// and resets no match state.
        /// </summary>
        public IServiceRequest<BlackcombMultiplayerMatchStartResponse> StartMatch(long opponenntUserId, BlackcombPartyDTO playerParty, BlackcombPartyDTO opponentParty)
        {
            var reqDto = new BlackcombMultiplayerMatchStartRequest
            {
                opponentUserId = opponenntUserId,
                opponentPartyDTO = opponentParty,
                playerPartyDTO = playerParty
            };

            return CreatePostServiceRequest<BlackcombMultiplayerMatchStartRequest, BlackcombMultiplayerMatchStartResponse>()
                .WithPostBody(reqDto);
        }

        public void SetMatchStartDTO(BlackcombMatchStartDto matchStartDTO)
        {
            MatchStartDTO = matchStartDTO;
        }

        /// <summary>
        /// Sends a revive request with no body and applies the returned transaction output to the
        /// inventory cache.
        /// </summary>
        public IServiceRequest<BlackcombReviveResponse> Revive()
        {
            return CreatePostServiceRequest<BlackcombReviveRequest, BlackcombReviveResponse>()
                .WithSuccessHandler(resp => {
                    _itemTxClient.UpdateUserCache(resp.txOutput);
                });
        }
        
        /// <summary>
        /// Checks all six deck slots; a zero id marks an empty slot and is skipped.
        /// </summary>
        private void SetPartyStartXp(BlackcombTeamDeckDto teamDeck)
        {
            if (teamDeck.e1 != 0)
                SetStartXp(teamDeck.e1);
            if (teamDeck.e2 != 0)
                SetStartXp(teamDeck.e2);
            if (teamDeck.e3 != 0)
                SetStartXp(teamDeck.e3);
            if (teamDeck.a1 != 0)
                SetStartXp(teamDeck.a1);
            if (teamDeck.a2 != 0)
                SetStartXp(teamDeck.a2);
            if (teamDeck.a3 != 0)
                SetStartXp(teamDeck.a3);
        }

        /// <summary>
        /// Reads the level meta value from the instance's meta and stores it keyed by item instance
        /// id, overwriting any value for the same id. int.Parse throws if the value is missing or
        /// not numeric.
        /// </summary>
        private void SetStartXp(long itemInstanceId)
        {
            if (itemInstanceId == 0)
                return; //no army member here

            var instance = _itemTxClient.GetItemInstanceByItemId(itemInstanceId);
            var instanceMeta = MetaHelper.GetMetaMap(instance.meta);
            var xpString = MetaHelper.ReadMetaValue(instanceMeta, ExperienceMetaTags.LEVEL_META_CLAZZ, ExperienceMetaTags.LEVEL_META_KEY, true);
            // Entries for other ids from earlier matches are not cleared here.
            MatchStartInfo.startCharacterXps[itemInstanceId] = int.Parse(xpString);
        }

        /// <summary>
        /// Resets the star results and quest snapshot, then looks up the quest definition by id,
        /// cast to int. If the id is not found or the object is not a SimQuestDefinition, quest
        /// stays null.
        /// </summary>
        private void SetStartQuestProgress(long questId)
        {
            if (SimDataManager == null) //in some cases SimData hasn't been cached
                return;
            MatchEndInfo.StarRewards.Clear();
            MatchStartInfo.quest = null;
            MatchStartInfo.completedQuestStar1 = MatchStartInfo.completedQuestStar2 = MatchStartInfo.completedQuestStar3 = false;
            SimTunableObject tunableQuest;
            if (SimDataManager.GetAllTunableObjectsOfType(SimDataTypes.Quest).TryGetValue((int) questId, out tunableQuest))
            {
                var quest = tunableQuest as SimQuestDefinition;
                if (quest != null)
                {
                    MatchStartInfo.quest = quest;
                    MatchStartInfo.startQuestCleared = quest.IsCleared(_questClient);
                    // The star flags are written straight into MatchStartInfo through out
                    // parameters, which makes them the baseline for UpdateStarRatings.
                    _questClient.GetObjectives((int)questId, out MatchStartInfo.completedQuestStar1, out MatchStartInfo.completedQuestStar2, out MatchStartInfo.completedQuestStar3);
                }
            }
        }

        /// <summary>
        /// Stores the caller's dictionary itself, so later changes the caller makes to it show
        /// here.
        /// </summary>
        public void SetTrooperRentalCache(Dictionary<long, UserInfo> trooperRentals)
        {
            this.trooperRentals = trooperRentals;
        }

        /// <summary>
        /// Returns an empty list when the match cache directory does not exist or nothing is saved
        /// under the key. The list is new on each call, so callers may change it before passing it
        /// to UpdateEscrow.
        /// </summary>
        public List<BlackcombMatchEndRequest> LoadEscrow()
        {
            if (!Directory.Exists(_cachePath))
                return new List<BlackcombMatchEndRequest>(0);

            var arr = _clientCache.LoadObjectArray<BlackcombMatchEndRequest>(MATCH_END_ESCROW_KEY);
            arr = arr ?? new BlackcombMatchEndRequest[0];
            return arr.ToList();
        }

        /// <summary>
        /// Replaces the whole saved array; an empty list leaves an empty escrow.
        /// </summary>
        public void UpdateEscrow(IList<BlackcombMatchEndRequest> escrow)
        {
            _clientCache.SaveObjectArray(MATCH_END_ESCROW_KEY, escrow.ToArray());
        }

        /// <summary>
        /// Merges by matchId. For example, an escrow holding matches 5 and 7 plus a failed end for
        /// match 7 saves 5 and the new request for 7.
        /// </summary>
        private void AddToEscrow(BlackcombMatchEndRequest req)
        { 
            var escrow = new Dictionary<long, BlackcombMatchEndRequest>(); // This is keyed to matchId which is a DB-level uniq val per match - stale escrow cache will get overwritten on first end success
            LoadEscrow().ForEach(x => escrow[x.matchId] = x);
            escrow[req.matchId] = req;
            UpdateEscrow(escrow.Values.ToArray());
        }

        /// <summary>
        /// Removes the whole match cache directory recursively, including everything _clientCache
        /// saved there, not only the escrow key; after this LoadEscrow returns an empty list.
        /// </summary>
        public void DeleteEscrow()
        {
            if (Directory.Exists(_cachePath))
                Directory.Delete(_cachePath, recursive: true);
        }

    }
}

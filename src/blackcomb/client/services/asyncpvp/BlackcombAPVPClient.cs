/*
 * Client for the asynchronous PvP mode. It builds the start, end, error, opponent, team, defense,
 * replay, ranking and reward requests and applies their results to the item, player, challenge and
 * notification clients it was given. Several reads are served from an in-memory cache keyed by
 * response type: within a cooldown window they return a mock request that succeeds with the stored
 * response instead of calling the server. A match goes StartMatch, then EndMatch, then
 * UpdatePlayerAfterMatchEnd, and ServerResponseState moves from Pending to Success or Failure
 * along the way. A per-defender count of non-winning attacks is kept on disk and read back for
 * opponent counts and defeat totals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using blackcomb.client.services.challenges;
using blackcomb.common.services.challenges;
using online.common.services.itemtx;
using UnityEngine;
using Lornetro;
using blackcomb.common.services.asyncpvp;
using blackcomb.common.services.inventory;
using blackcomb.common.services.players;
using blackcomb.common.services.teamdecks;
using blackcomb.common.versioning;
using blackcomb.common.services.match;
using common.x.systemex;
using online.client.bootstrap;
using online.client.cache;
using online.client.dateTimeProvider;
using online.common.bootstrap.errorreporting;
using online.common.services.matches;
using online.common.services.photon;
using online.client.services.itemtx;
using Ionic.Zlib;
using common;
using common.x;
using online;
using online.client;
using online.client.services;
using blackcomb.client;
using blackcomb.client.services;
using blackcomb.client.services.asyncpvp;
using blackcomb.client.services.inventory;
using blackcomb.client.services.match;


namespace blackcomb.client.services.asyncpvp {
    public class BlackcombAPVPClient : AbstractServiceClient {
        private ItemTxClient _itemTxClient;
        private BlackcombPlayerClient _playerClient;
        private BlackcombInGameNotificationsClient _blackcombInGameNotificationsClient;
        private ChallengesClient _challengesClient;

        /// <summary>
        /// Whatever this field holds when a start response arrives is what the active modifiers are
        /// built with.
        /// </summary>
        public SimDataManager SimDataManager;

        private readonly APVPCallCache _callCache = new APVPCallCache();
        /// <summary>
        /// CachePeriodRewardData fills this field and ClaimAPVPPeriodRewards applies and clears it.
        /// A non-null value means a claim is pending, which is what ShowPeriodRewardPopup reports.
        /// </summary>
        private ItemTxResponse.TxOutputDTO APVPPeriodReward;
        public int RewardTierId { get; private set; }
        public bool ShowPeriodRewardPopup {
            get { return APVPPeriodReward != null; }
        }
        public const string LegitimacyClean = "Clean";
        public const string LegitimacyBanned = "Banned";
        private string playerLegitimacy = string.Empty;
        public string PlayerLegitimacy {
            get { return playerLegitimacy; }
            private set { playerLegitimacy = value; }
        }
        /// <summary>
        /// Set to null when a match starts and to the end response's rewards once EndMatch
        /// succeeds. Those rewards may themselves be null.
        /// </summary>
        public ItemTxResponse ItemTxResponse;
        public BlackcombMatchStartDto MatchStartDTO { get; private set; }
        public APVPMatchStartInfo APVPMatchStartInfo { get; private set; }
        public APVPMatchEndInfo APVPMatchEndInfo { get; private set; }
        /// <summary>
        /// Pending after StartMatch, then Success or Failure from the EndMatch handlers. The public
        /// setter lets outside code change it as well.
        /// </summary>
        public ServerResponseState ServerResponseState { get; set; }
        /// <summary>
        /// Holds the player record from the end response until UpdatePlayerAfterMatchEnd pushes it
        /// to the player client.
        /// </summary>
        private BlackcombPlayerDTO playerDTOcache = null;
        private readonly IDateTimeProvider _dateTimeProvider;

        /// <summary>
        /// Cooldown in seconds for every cached read except ranking. A cached Ok response younger
        /// than this is returned without a server call.
        /// </summary>
        private const int MinSecondsBetweenServerCalls = 30;
        private readonly string _cachePath;
        private const string _cacheDirName = "blDatm";
        private const string _cacheKey = "ACH";
        private ClientCache _attackHistoryCache;
        private AttackHistoryCache ahc;

        public BlackcombAPVPClient(RequestFactory requestFactory, ItemTxClient itemTxClient, BlackcombInGameNotificationsClient blackcombNotificationsClient, BlackcombPlayerClient playerClient, ChallengesClient challengesClient, IDateTimeProvider dateTimeProvider, string pathToCache, IExceptionReporter exceptionReporter)
            : base(requestFactory) {
            _itemTxClient = itemTxClient;
            _playerClient = playerClient;
            _blackcombInGameNotificationsClient = blackcombNotificationsClient;
            _challengesClient = challengesClient;
            APVPMatchStartInfo = new APVPMatchStartInfo();
            APVPMatchEndInfo = new APVPMatchEndInfo();
            _dateTimeProvider = dateTimeProvider;

            // The attack history lives in its own cache directory under pathToCache, bound to the
            // user ID taken from the authenticator.
            _cachePath = Path.Combine(pathToCache, ClientCache.GetSerializationPathForDirectory(_cacheDirName));
            _attackHistoryCache = new ClientCache(requestFactory.authenticator.userId, _cachePath, exceptionReporter);
            ahc = _attackHistoryCache.LoadSingleObject<AttackHistoryCache>(_cacheKey);
            // A missing history, or one with more than 100 defenders, is replaced by an empty one:
            // 100 entries are kept, but 101 cause a reset. The reset reaches disk only on the next
            // save.
            if (ahc == null || ahc.history.Count > 100) {
                ahc = new AttackHistoryCache();
            }


        }

        public IServiceRequest<AsyncPVPMatchStartResponse> StartMatch(long opponentid, BlackcombPartyDTO party, long? revengeMatchzReportId, int defaultTeamDeck = 0, BlackcombTeamDeckDto[] updatedTeamDecks = null) {
            var req = new AsyncPVPMatchStartRequest() {
                opponentUserId = opponentid,
                userPartyDto = party,
                revengeMatchzReportId = revengeMatchzReportId,
                teamDeckReq = new BlackcombUpdateTeamDecksRequest {
                    gameplayMode = GameplayMode.ASYNCPVP,
                    defaultDeckId = defaultTeamDeck,
                    updatedTeamDecks = updatedTeamDecks
                }
            };

            // The starting level of each party slot is recorded before the request goes out. Empty
            // slots are skipped inside SetStartXp.
            SetStartXp(party.eddie1SlotSequence);
            SetStartXp(party.eddie2SlotSequence);
            SetStartXp(party.eddie3SlotSequence);
            SetStartXp(party.ally1SlotSequence);
            SetStartXp(party.ally2SlotSequence);
            SetStartXp(party.ally3SlotSequence); 
           
            // Clearing the previous match's rewards and marking the state Pending happens before
            // the request is returned, so it holds even if the request is never sent.
            ItemTxResponse = null;
            ServerResponseState = ServerResponseState.Pending;
            return CreatePostServiceRequest<AsyncPVPMatchStartRequest, AsyncPVPMatchStartResponse>(null)
                .WithPostBody(req)
                .WithSuccessHandler(
                    (AsyncPVPMatchStartResponse resp) => {
                        // Only an Ok result applies the item output and stores the modifiers and
                        // match DTO. Any other result leaves MatchStartDTO as it was from the
                        // previous match.
                        if (resp.result == ResponseResult.Ok) {

                            if (resp.itemTxOutput != null) {
                                _itemTxClient.UpdateUserCache(resp.itemTxOutput);
                            }

                            APVPMatchStartInfo.activeModifiers = new SimModifierHelper(SimDataManager, resp.activeModifiers);
                            MatchStartDTO = resp.matchDto;
                            
                        }
                    });
        }

        public void SetPlayerLegitimacy(string legitimacy) {
            PlayerLegitimacy = legitimacy;
        }

        public IServiceRequest<AsyncPVPMatchEndResponse> EndMatch(APVPMatchEndParameters parms) {
            // The history is updated and saved before the end request is built, so the attempt is
            // counted whatever the server later answers. A Win outcome is never counted.
            if (parms.updateAttackCache)
            {
                if (parms.matchOutcome == MatchOutcome.Drop || parms.matchOutcome == MatchOutcome.Lose ||
                    parms.matchOutcome == MatchOutcome.Error)
                {
                    string uidkey = parms.defenderUserID.ToString();
                    int attackCount = 1;
                    if (ahc.history.ContainsKey(uidkey))
                    {
                        // Example: a stored "2" becomes "3". Text that does not parse makes
                        // TryParse set 0, so the count restarts at 1.
                        int.TryParse(ahc.history[uidkey], out attackCount);
                        attackCount++;
                        ahc.history[uidkey] = attackCount.ToString();
                    }
                    else
                    {
                        ahc.history.Add(uidkey, attackCount.ToString());
                    }

                    _attackHistoryCache.SaveSingleObject(_cacheKey, ahc);
                }
            }

            // Convert.ToBase64String throws on a null command log. Likewise, ToArray below throws
            // if killedCharacterDefIds is null.
            var crud = Convert.ToBase64String(parms.commandLogData);

            var req = new AsyncPVPMatchEndRequest() {
                matchId = parms.matchId,
                matchOutcome = parms.matchOutcome,
                commandLogString = crud,
                lastFrameHash = parms.hash,
                frameCount = parms.frameCount,
                killedCharacterDefIds = parms.killedCharacterDefIds.ToArray(),
                usedSkills = parms.usedSkills,
                playerStats = new SubmitMatchReportRequest.PlayerStat[] {
                        new SubmitMatchReportRequest.PlayerStat() {
                            // Stats are sent for the attacker only.
                            userId = parms.attackerUserID.ToString(),
                            outcome = parms.matchOutcome,
                            stats = parms.stats
                        }
                    },
                clientVersion = parms.clientVersion,
                PlayedEvent = parms.PlayedEvent,
                WonEvent = parms.WonEvent
            };

            return CreatePostServiceRequest<AsyncPVPMatchEndRequest, AsyncPVPMatchEndResponse>(null)
                .WithPostBody(req)
                .WithSuccessHandler(APVPMatchEndSuccessHandler)
                .WithFailureHandler(APVPMatchEndFailureHandler);
        }

        private void APVPMatchEndSuccessHandler(AsyncPVPMatchEndResponse resp) {
            // The state is set to Success before any of the response is applied.
            ServerResponseState = ServerResponseState.Success;

            if (resp.player != null) {
                // The player record is held here, not applied; UpdatePlayerAfterMatchEnd applies
                // it.
                playerDTOcache = resp.player;
            }

            ItemTxResponse = resp.rewards;
            if (resp.rewards != null) {
                // Single requires exactly one tx instance output and throws on zero or several.
                var itemDeltas = resp.rewards.txOutput.txInstanceOutputs.Single().itemDeltas;
                if (itemDeltas != null) {
                    _blackcombInGameNotificationsClient.UpdateItemDeltas(itemDeltas);
                }
                _itemTxClient.UpdateUserCache(ItemTxResponse);
            }

            if(resp.challengeResponse != null)
                _challengesClient.UpdateChallengeData(resp.challengeResponse);

            // A period reward in the end response is stored for a later claim, not applied here.
            if (resp.rewardResp != null) {
                CachePeriodRewardData(resp.rewardResp);
            }
        }

        public void UpdatePlayerAfterMatchEnd() {
            // Applies the held record once and clears it, so a second call does nothing until the
            // next successful EndMatch.
            if (playerDTOcache != null) {
                _playerClient.Update(playerDTOcache);
                playerDTOcache = null;
            }
        }

        private void UpdateStarRatings(bool startState, bool endState, int rewardValue) {            
            StarRewardState state = StarRewardState.Locked;

            if (startState) {
                state = StarRewardState.PreviouslyUnlocked;
            }
            else if (!startState && endState) {
                state = StarRewardState.NewlyUnlocked;
                rewardValue = rewardValue != 0 ? rewardValue : 1;
            }

            APVPMatchEndInfo.StarRewards.Add(new StarRewardResult() {
                State = state,
                Value = rewardValue
            }); 
        }

        bool APVPMatchEndFailureHandler(IRequestInfo failedRequest, int reason, string description = null) {
            if (description != null) {
                GARLETORDebug.LogError(string.Format("APVP Match End Failure, reason: {0}, description: {1}", reason, description));
            } else {
                GARLETORDebug.LogError(string.Format("APVP Match End Failure, reason: {0}", reason));
            }
            // Logs the reason, plus the description when one is present, and records Failure.
            // ItemTxResponse is left untouched.
            ServerResponseState = ServerResponseState.Failure;
            return false;
        }

        public IServiceRequest<AsyncPVPOpponentsResponse> GetOpponents(int defeats, bool refresh = false, bool bypassCache = false) {
            var req = new AsyncPVPOpponentsRequest {
                forceRefresh = refresh,
                totalDefeats = defeats
            };

            APVPCachedResponse cachedResp;
            // The cache is used only when neither refresh nor bypassCache is set. Example: a
            // response cached at time 1000 is reused for a call at 1029, but not for one at 1030.
            if (!refresh && !bypassCache && _callCache.reponseByName.TryGetValue(typeof(AsyncPVPOpponentsResponse).Name, out cachedResp)) {
                if (_dateTimeProvider.UtcNow().ToUnixTime() - cachedResp.lastCachedTime < MinSecondsBetweenServerCalls) {
                    // These lines modify the cached object itself, so the -1 timers and cleared
                    // outputs stay on it for later cache hits. Its item outputs were already
                    // applied when it was first received.
                    var resp = cachedResp.response as AsyncPVPOpponentsResponse;
                    resp.remainingTimeForAutoRefresh = -1;
                    resp.remainingSeconds = -1;
                    resp.rewardItemTxOutput = null;
                    resp.refreshItemTxOutput = null;
                    return new MockServiceRequest<AsyncPVPOpponentsRequest, AsyncPVPOpponentsResponse>()
                        .WithMockSuccess((AsyncPVPOpponentsResponse)cachedResp.response)
                        .WithPostBody(req);
                }
            }

            return CreatePostServiceRequest<AsyncPVPOpponentsRequest, AsyncPVPOpponentsResponse>(null)
                .WithPostBody(req)
                .WithSuccessHandler((resp) => {
                    // Only Ok responses are cached, stamped with the current time. Their refresh
                    // and reward item outputs are applied to the item cache.
                    if (resp.result == ResponseResult.Ok) {
                        cachedResp = new APVPCachedResponse() { lastCachedTime = _dateTimeProvider.UtcNow().ToUnixTime(), response = resp };
                        _callCache.reponseByName[resp.GetType().Name] = cachedResp;

                        if (resp.refreshItemTxOutput != null) {
                            _itemTxClient.UpdateUserCache(resp.refreshItemTxOutput);
                        }

                        if(resp.rewardItemTxOutput != null) {
                            _itemTxClient.UpdateUserCache(resp.rewardItemTxOutput);
                        }
                    }
                });
        }

        public IServiceRequest<AsyncPVPMatchErrorResponse> MatchError(
            string userId,
            long matchId,
            byte[] commandLogData,
            ulong hash,
            int frameCount)
        {
            // Encodes the command log to Base64 as EndMatch does. This request has no success
            // handler, so no client state changes.
            var crud = Convert.ToBase64String(commandLogData);

            var req = new AsyncPVPMatchErrorRequest()
            {
                matchId = matchId,
                commandLogString = crud,
                lastFrameHash = hash,
                frameCount = frameCount
            };

            return CreatePostServiceRequest<AsyncPVPMatchErrorRequest, AsyncPVPMatchErrorResponse>(null)
                .WithPostBody(req);
        }

        /// <summary>
        /// Reads the CharacterMetaLevel entry from the slot item's meta and stores it under the
        /// item's ID. int.Parse throws if the stored value is not integer text, and a repeated item
        /// ID overwrites the earlier entry.
        /// </summary>
        private void SetStartXp(long? slotSequence) {

            if (slotSequence == null) {
                return;
            }

            var item = _itemTxClient.GetItemInstanceFromSlotSequence(1L, (long)slotSequence);
            Dictionary<string, string> metamap = MetaHelper.GetMetaMap(item.meta);
            APVPMatchStartInfo.startCharacterXps[item.id] = int.Parse(
                MetaHelper.ReadMetaValue(
                    metamap, StorageKeys.CharacterMetaLevel,
                    MetaHelper.IntTryParse, true
                )
            );
        }

        public IServiceRequest<AsyncPVPTeamUpdateResponse> UpdateTeam(BlackcombPartyDTO newparty, int defaultTeamDeckTab = 0, BlackcombTeamDeckDto[] updatedTeamDecks = null) {
            var request = new AsyncPVPTeamUpdateRequest() {
                party = newparty,
                teamDeckReq = new BlackcombUpdateTeamDecksRequest {
                    gameplayMode = GameplayMode.ASYNCPVP,
                    defaultDeckId = defaultTeamDeckTab,
                    updatedTeamDecks = updatedTeamDecks
                }
            };

            return CreatePostServiceRequest<AsyncPVPTeamUpdateRequest, AsyncPVPTeamUpdateResponse>(null)
                .WithPostBody(request)
                .WithSuccessHandler((AsyncPVPTeamUpdateResponse resp) => {
                    // The item output is applied only for an Ok result that carries one.
                    if (resp.result == ResponseResult.Ok && resp.itemTxOutput != null) {
                            _itemTxClient.UpdateUserCache(resp.itemTxOutput);
                    }
                });
                
        }

        /// <summary>
        /// GetDefenseTeam, GetUIDefenseTeam and GetReplayData send their request and leave every
        /// piece of client state unchanged.
        /// </summary>
        public IServiceRequest<AsyncPVPGetDefenseTeamResponse> GetDefenseTeam(long userId, long? revengeMatchzReportId) {
            var request = new AsyncPVPGetDefenseTeamRequest() { userId = userId, revengeMatchzReportId = revengeMatchzReportId };

            return CreatePostServiceRequest<AsyncPVPGetDefenseTeamRequest, AsyncPVPGetDefenseTeamResponse>(null)
                .WithPostBody(request);
        }

        public IServiceRequest<AsyncPVPGetUIDefenseTeamResponse> GetUIDefenseTeam(long userId) {
            var request = new AsyncPVPGetUIDefenseTeamRequest() { userId = userId };

            return CreatePostServiceRequest<AsyncPVPGetUIDefenseTeamRequest, AsyncPVPGetUIDefenseTeamResponse>(null)
                .WithPostBody(request);
        }

        public IServiceRequest<AsyncPVPGetReplayInfoResponse> GetReplayData(long matchzReportID) {
            var request = new AsyncPVPGetReplayInfoRequest { matchzReportID = matchzReportID };

            return CreatePostServiceRequest<AsyncPVPGetReplayInfoRequest, AsyncPVPGetReplayInfoResponse>()
                .WithPostBody(request);
        }

        public IServiceRequest<AsyncPVPDefHistoryResponse> GetDefenseHistory(string clientVersion) {
            var req = new AsyncPVPDefHistoryRequest { clientVersion = clientVersion };

            APVPCachedResponse cachedResp;
            // The cache key is the response type alone, so clientVersion plays no part in the
            // lookup.
            if (_callCache.reponseByName.TryGetValue(typeof(AsyncPVPDefHistoryResponse).Name, out cachedResp)) {
                if (_dateTimeProvider.UtcNow().ToUnixTime() - cachedResp.lastCachedTime < MinSecondsBetweenServerCalls) {
                    return new MockServiceRequest<AsyncPVPDefHistoryRequest, AsyncPVPDefHistoryResponse>()
                        .WithMockSuccess((AsyncPVPDefHistoryResponse)cachedResp.response)
                        .WithPostBody(req);
                }
            }
            return CreatePostServiceRequest<AsyncPVPDefHistoryRequest, AsyncPVPDefHistoryResponse>()
                .WithPostBody(req)
                .WithSuccessHandler((resp) => {
                    if (resp.result == ResponseResult.Ok) {
                        cachedResp = new APVPCachedResponse() { lastCachedTime = _dateTimeProvider.UtcNow().ToUnixTime(), response = resp };
                        _callCache.reponseByName[resp.GetType().Name] = cachedResp;
                    }
                });
        }

        public IServiceRequest<AsyncPVPRankingResponse> GetRanking() {
            var req = new AsyncPVPRankingRequest();

            APVPCachedResponse cachedResp;
            if (_callCache.reponseByName.TryGetValue(typeof(AsyncPVPRankingResponse).Name, out cachedResp)) {
                // Ranking uses its own cooldown from APVPVars instead of
                // MinSecondsBetweenServerCalls.
                if (_dateTimeProvider.UtcNow().ToUnixTime() - cachedResp.lastCachedTime < APVPVars.RankingServerRequestCooolDownTime) {
                    return new MockServiceRequest<AsyncPVPRankingRequest, AsyncPVPRankingResponse>()
                        .WithMockSuccess((AsyncPVPRankingResponse)cachedResp.response)
                        .WithPostBody(req);
                }
            }
            return CreatePostServiceRequest<AsyncPVPRankingRequest, AsyncPVPRankingResponse>()
                .WithPostBody(req)
                .WithSuccessHandler((resp) => {
                    if (resp.result == ResponseResult.Ok) {
                        cachedResp = new APVPCachedResponse() { lastCachedTime = _dateTimeProvider.UtcNow().ToUnixTime(), response = resp };
                        _callCache.reponseByName[resp.GetType().Name] = cachedResp;
                    }
                });

        }

        public IServiceRequest<AsyncPVPGetPlayerDataResponse> GetPlayerData() {
            var req = new AsyncPVPGetPlayerDataRequest();

            APVPCachedResponse cachedResp;
            if (_callCache.reponseByName.TryGetValue(typeof(AsyncPVPGetPlayerDataResponse).Name, out cachedResp)) {
                if (_dateTimeProvider.UtcNow().ToUnixTime() - cachedResp.lastCachedTime < MinSecondsBetweenServerCalls) {
                    return new MockServiceRequest<AsyncPVPGetPlayerDataRequest, AsyncPVPGetPlayerDataResponse>()
                        .WithMockSuccess((AsyncPVPGetPlayerDataResponse)cachedResp.response)
                        .WithPostBody(req);
                }
            }
            return CreatePostServiceRequest<AsyncPVPGetPlayerDataRequest, AsyncPVPGetPlayerDataResponse>()
                .WithPostBody(req)
                .WithSuccessHandler((resp) => {
                    if (resp.result == ResponseResult.Ok) {
                        cachedResp = new APVPCachedResponse() { lastCachedTime = _dateTimeProvider.UtcNow().ToUnixTime(), response = resp };
                        _callCache.reponseByName[resp.GetType().Name] = cachedResp;
                    }
                    // The period reward is taken whenever its own result is Ok, even if the outer
                    // response was not Ok.
                    if(resp.rewardResp != null && resp.rewardResp.result == ResponseResult.Ok) {
                        CachePeriodRewardData(resp.rewardResp);
                    }
                });

        }

        public IServiceRequest<AsyncPVPNewHistoryCountResponse> GetNewHistoryCount() {
            var req = new AsyncPVPDefHistoryRequest();

            APVPCachedResponse cachedResp;
            // This key is filled only by CacheHistoryCount, which is public and so can also be
            // called from outside the request below.
            if (_callCache.reponseByName.TryGetValue(typeof(AsyncPVPNewHistoryCountResponse).Name, out cachedResp)) {
                if (_dateTimeProvider.UtcNow().ToUnixTime() - cachedResp.lastCachedTime < MinSecondsBetweenServerCalls) {
                    return new MockServiceRequest<AsyncPVPNewHistoryCountRequest, AsyncPVPNewHistoryCountResponse>()
                        .WithMockSuccess((AsyncPVPNewHistoryCountResponse)cachedResp.response)
                        .WithPostBody(req);
                }
            }

            return CreatePostServiceRequest<AsyncPVPNewHistoryCountRequest, AsyncPVPNewHistoryCountResponse>()
                .WithPostBody(req)
                .WithSuccessHandler(CacheHistoryCount);
        }

        public void CacheHistoryCount(AsyncPVPNewHistoryCountResponse resp) {
            // A null or non-Ok response leaves any earlier cached count in place.
            if (resp == null || !(resp.result == ResponseResult.Ok))
                return;
            
            _callCache.reponseByName[resp.GetType().Name] = new APVPCachedResponse {
                lastCachedTime = _dateTimeProvider.UtcNow().ToUnixTime(),
                response = resp
            };
                       
        }

        public IServiceRequest<AsyncPVPPeriodRewardResponse> ClaimPeriodReward() {
            var req = new AsyncPVPPeriodRewardRequest();
            // A success only stores the reward; ClaimAPVPPeriodRewards applies it. The failure
            // handler returns false without changing any state.
            return CreatePostServiceRequest<AsyncPVPPeriodRewardRequest, AsyncPVPPeriodRewardResponse>()
                .WithPostBody(req)
                .WithSuccessHandler(CachePeriodRewardData)
                .WithFailureHandler((IRequestInfo requestInfo, int reason, string description) => {
                    return false;
                })
                ;
        }

        public void CachePeriodRewardData(AsyncPVPPeriodRewardResponse resp) {
            // A null, non-Ok or output-less response keeps any reward already pending.
            // RewardTierId changes only together with the reward.
            if(resp != null && resp.result == ResponseResult.Ok && resp.itemTxOutput != null) {
                APVPPeriodReward = resp.itemTxOutput;
                RewardTierId = resp.rewardTierId;
            }
        }

        public void ClaimAPVPPeriodRewards() {
            // Applies the pending reward to the item cache, posts its deltas, then clears it so
            // ShowPeriodRewardPopup turns false. With nothing pending the call does nothing.
            // Single requires exactly one tx instance output.
            if(APVPPeriodReward != null) {
                _itemTxClient.UpdateUserCache(APVPPeriodReward);

                var itemDeltas = APVPPeriodReward.txInstanceOutputs.Single().itemDeltas;
                if (itemDeltas != null) {
                    _blackcombInGameNotificationsClient.UpdateItemDeltas(itemDeltas);
                }

                APVPPeriodReward = null;
            }
        }

        public void ClearAttackHistoryCache() {
            // Clears the history and saves it at once, so the empty history also replaces the one
            // on disk.
            ahc.history.Clear();
            _attackHistoryCache.SaveSingleObject(_cacheKey, ahc);
        }

        public int GetAttackCountForOpponent(long uid) {
            int attackCount = 0;
            string uidkey = uid.ToString(); 
            if (ahc.history.ContainsKey(uidkey))
            {
                // A missing or unparseable entry gives 0.
                int.TryParse(ahc.history[uidkey], out attackCount);
            }

            return attackCount;
        }

        /// <summary>
        /// Counts the defenders whose stored count reaches numDefeatsForTotal. Example: history
        /// {"5": "3", "7": "1"} with numDefeatsForTotal 2 gives 1. With 0, every entry counts,
        /// including unparseable ones, since they read as 0.
        /// </summary>
        public int GetNumberOfDefeats(int numDefeatsForTotal) {
            int numDefeats = 0;
            if (ahc != null && ahc.history != null && ahc.history.Count > 0) {
                foreach (var kvp in ahc.history) {
                    int count = 0;
                    int.TryParse(kvp.Value, out count);
                    if (count >= numDefeatsForTotal) {
                        numDefeats++;
                    }
                }
            }

            return numDefeats;
        }
    }


}

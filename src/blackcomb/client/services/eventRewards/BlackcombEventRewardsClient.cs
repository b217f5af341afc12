/*
 * Fetches event reward data from the server, groups the rewards by name in an in-memory cache and
 * answers lookups about new-player rewards from that cache and the player state held by the player
 * client. GetRewardsData must succeed once before the lookups return anything, since every lookup
 * reads only _cache. A requested version falls back to version 1 where it has no entries.
 * Collecting a reward posts the chosen end reward and passes the returned player and reward to the
 * player and item clients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using blackcomb.common.services.eventRewards;
using common.x.systemex;
using online.client.bootstrap;
using online.client.services.itemtx;

namespace blackcomb.client.services.eventRewards
{
    public class BlackcombEventRewardsClient : AbstractServiceClient
    {
        private const string NewPlayerRewardKey = "newplayer";
        private ItemTxClient _itemTxClient;
        private BlackcombPlayerClient _playerClient;
        /// <summary>
        /// Set together with _cache in the success handler and returned as-is by later
        /// GetRewardsData calls.
        /// </summary>
        internal BlackcombEventRewardsDataResponse _cachedResponse;
        /// <summary>
        /// Keyed by reward name with ordinal comparison; each list holds that name's rewards of
        /// every version, in server order.
        /// </summary>
        private readonly IDictionary<string, List<BlackcombEventRewardDto>> _cache = new Dictionary<string, List<BlackcombEventRewardDto>>(StringComparer.Ordinal);

        public BlackcombEventRewardsClient(RequestFactory requestFactory, ItemTxClient itemnClient, BlackcombPlayerClient playerClient) : base(requestFactory)
        {
            _itemTxClient = itemnClient;
            _playerClient = playerClient;
            // Starts with an empty Reward list, so callers get a usable object before any data
            // arrives; it is replaced only by a non-null server value.
            SelectedNewPlayerEndReward = new SelectedReward()
            {
                Reward = new List<TxProgramParam>(0)
            };
        }

        public SelectedReward SelectedNewPlayerEndReward { get; private set; }

        public IServiceRequest<BlackcombEventRewardsDataResponse> GetRewardsData()
        {
            // Once any reward is cached, no further request is sent and the stored response is
            // returned as a completed mock request.
            if (_cache.Count > 0)
            {
                return new MockServiceRequest<BlackcombEventRewardsDataRequest, BlackcombEventRewardsDataResponse>().WithMockSuccess(_cachedResponse);
            }
            return CreatePostServiceRequest<BlackcombEventRewardsDataRequest, BlackcombEventRewardsDataResponse>(null).WithSuccessHandler((resp) =>
            {
                // A null response or reward list leaves the cache empty, so the next call will hit
                // the server again.
                if (resp == null || resp.rewardData == null) return;

                // cache selected end reward
                if (resp.selectedNewPlayerReward != null)
                {
                    SelectedNewPlayerEndReward = resp.selectedNewPlayerReward;
                }

                // cache response
                _cachedResponse = resp;

                // cache rewards
                foreach (var reward in resp.rewardData)
                {
                    List<BlackcombEventRewardDto> list;
                    if (!_cache.TryGetValue(reward.name, out list))
                    {
                        list = new List<BlackcombEventRewardDto>();
                        _cache[reward.name] = list;
                    }
                    list.Add(reward);
                }
            });
        }

        public IServiceRequest<CollectNewPlayerRewardResponse> CollectNewPlayerReward(int selectedEndReward)
        {
            var req = new CollectNewPlayerRewardRequest {selectedEndReward = selectedEndReward};
            return CreatePostServiceRequest<CollectNewPlayerRewardRequest, CollectNewPlayerRewardResponse>(null)
                .WithPostBody(req).WithSuccessHandler((resp) =>
                {
                    // Only player and item state are updated; the reward cache is not refreshed
                    // here.
                    _playerClient.Update(resp.player);
                    _itemTxClient.UpdateUserCache(resp.reward);
                });
        }

        public List<BlackcombEventRewardDto> GetEventRewards(string name)
        {
            List<BlackcombEventRewardDto> list;
            _cache.TryGetValue(name, out list);
            // Returns the cached list itself, so changes a caller makes to it alter the cache; an
            // unknown name gets a new empty list.
            return list ?? new List<BlackcombEventRewardDto>(0);
        }

        public List<BlackcombEventRewardDto> GetEventRewards(string name, int version)
        {
            var list = GetEventRewards(name).Where(x => x.version == version).OrderBy(x => x.sequence).ToList();
            if (list.Count == 0)
            {
                // No entries for the requested version falls back to version 1, sorted by
                // sequence.
                list = GetEventRewards(name).Where(x => x.version == 1).OrderBy(x => x.sequence).ToList();
            }
            return list;
        }

        public List<BlackcombEventRewardDto> GetNewPlayerRewards(int version)
        {
            var allRewards = GetEventRewards(NewPlayerRewardKey);
            // Version 1 is the base track; other versions replace only the slots they define.
            // Example: v1 has seq 1 and seq 2 (selection 0), v3 has only seq 2 (selection 0); for
            // version 3 the result is [v1 seq 1, v3 seq 2].
            var rewards = allRewards.Where(x => x.version == 1).OrderBy(x => x.sequence).ToList();
            var versions = allRewards.Where(x => x.version == version).ToList();
            // Slots with no match keep their version 1 entry; when version is 1 nothing is
            // replaced.
            for (var i = 0; i < rewards.Count; i++)
            {
                if (rewards[i].version != version)
                {
                    var rewardVersion = versions.FirstOrDefault(x => x.sequence == rewards[i].sequence && x.selection == rewards[i].selection);
                    if (rewardVersion != null)
                    {
                        rewards[i] = rewardVersion;
                    }
                }
            }
            return rewards;
        }

        public List<BlackcombEventRewardDto> GetPossibleSelections(string name, int sequence, int version)
        {
            List<BlackcombEventRewardDto> list;
            if (!_cache.TryGetValue(name, out list)) return new List<BlackcombEventRewardDto>(0);
            // Same fallback as GetEventRewards: the sequence's options for version 1 are used when
            // the requested version has none.
            var selections = list.Where(x => x.sequence == sequence && x.version == version).OrderBy(x => x.selection).ToList();
            if (selections.Count == 0)
            {
                selections = list.Where(x => x.sequence == sequence && x.version == 1).OrderBy(x => x.selection).ToList();
            }
            return selections;
        }
        
        public List<BlackcombEventRewardDto> GetPossibleNewPlayerRewardSelections(int sequence, int version)
        {
            return GetPossibleSelections(NewPlayerRewardKey, sequence, version);
        }

        public int GetDaysLeftInNewPlayerRewardSequence(int version)
        {
            var rewardCollected = _playerClient.Player.newPlayerRewardCollectionSeq;
            var eventRewards = GetNewPlayerRewards(version);
            // Example: highest sequence 7 and newPlayerRewardCollectionSeq 3 gives 4; the
            // difference is not clamped.
            var maxSeq = eventRewards.Count > 0 ? eventRewards.Max(x => x.sequence) : 0;
            if (maxSeq <= 0)
            {
                return 0;
            }
            return maxSeq - rewardCollected;
        }

        public int GetDaysSinceFirstNewPlayerRewardCollected()
        {
            var player = _playerClient.Player;
            if (player.newPlayerFirstCollection.AsUtc() <= DateTimeEx.Epoch)
            {
                return 0;
            }
            // Measured up to the last collection time, not the current time; +0.5 before the int
            // cast rounds, so 2.6 days gives 3 and 2.4 gives 2.
            return (int) (((player.newPlayerRewardCollectionTime - player.newPlayerFirstCollection).TotalDays) + 0.5);
        }

        public bool IsLastNewPlayerReward(int version, int rewardSeq)
        {
            var rewards = GetNewPlayerRewards(version);
            var maxSeq = rewards.Count > 0 ? rewards.Max(x => x.sequence) : 0;
            if (maxSeq <= 0)
            {
                return false;
            }
            return maxSeq == rewardSeq;
        }

        public int GetPlayerRewardVersion()
        {
            return _playerClient.Player.newPlayerRewardVersion;
        }

        public BlackcombEventRewardDto GetCurrentNewPlayerReward()
        {
            List<BlackcombEventRewardDto> list = null;
            if (_cache.TryGetValue(NewPlayerRewardKey, out list))
            {
                var i = _playerClient.Player.newPlayerRewardCollectionSeq;
                // Indexes the raw cached list, which spans all versions in server order, by the
                // player's collection sequence.
                return list[i];
            }
            return null;
        }
    }
}

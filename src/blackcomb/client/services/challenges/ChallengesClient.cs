/*
 * Coordinates the daily, mission and achievement challenge clients, each built in the constructor
 * with a reference back to this object. UpdateChallengeData hands a fetch response to all three,
 * raises OnUpdateAllChallenges and then refreshes the item cache from the response's transaction
 * output. A sub-client credits a reward locally through ApplyReward when it marks a challenge for
 * collection. EndChallengeManagement then posts the ids gathered in the rewarded maps to the
 * server and applies the transaction it gets back. InventoryClient is assigned from outside and
 * must be set before ApplyReward credits anything.
 */
using System;
using System.Collections.Generic;
using blackcomb.client.services.achievementChallenge;
using blackcomb.client.services.dailyChallenges;
using blackcomb.client.services.inventory;
using blackcomb.client.services.missionChallenge;
using blackcomb.common.services.challenges;
using BasicResponse = blackcomb.common.services.challenges.CollectChallengeRewardsResponse.Result;
using online.client.bootstrap;
using online.client.services.itemtx;
using online.common.services.itemtx;

namespace blackcomb.client.services.challenges
{
    public class ChallengesClient : AbstractServiceClient
    {
        private readonly ItemTxClient _itemTxClient;
        private readonly BlackcombInGameNotificationsClient _notificationsClient;

        public event Action OnUpdateAllChallenges;
        /// <summary>
        /// A plain public delegate field rather than an event, so assigning it with = replaces any
        /// earlier handler.
        /// </summary>
        public Action OnRewardComplete;

        public ChallengesClient(RequestFactory requestFactory, ItemTxClient itemTxClient, BlackcombInGameNotificationsClient notificationClient) : base(requestFactory)
        {
            _itemTxClient = itemTxClient;
            _notificationsClient = notificationClient;

            DailyChallengesClient = new DailyChallengesClient(this);
            MissionChallengeClient = new MissionChallengeClient(this);
            AchievementsClient = new AchievementChallengeClient(this);
        }

        /// <summary>
        /// Set at the start of EndChallengeManagement and cleared by its success or failure
        /// handler, or cleared at once when there is nothing to send.
        /// </summary>
        public bool IsWaitingForResponse { get; private set; }

        public BlackcombItemTxClient InventoryClient { get; set; }

        public DailyChallengesClient DailyChallengesClient { get; private set; }
        public MissionChallengeClient MissionChallengeClient { get; private set; }
        public AchievementChallengeClient AchievementsClient { get; private set; }

        public void ClearChallenges()
        {
            DailyChallengesClient.ClearChallenges();
            MissionChallengeClient.ClearChallenges();
            AchievementsClient.ClearChallenges();
        }

        public void UpdateChallengeData(FetchChallengeResponse challengeResponse)
        {
			// A null response is ignored entirely, so no update signal is raised.
			if (challengeResponse != null)
			{
	            DailyChallengesClient.UpdateDailyChallenges(challengeResponse);
	            MissionChallengeClient.UpdateMissionChallenges(challengeResponse);
	            // All three sub-clients are updated before the signal is raised, but the item
	            // cache is refreshed from TxOutput only after the handlers have run.
	            AchievementsClient.UpdateAchievementChallenges(challengeResponse);
				
				// notify that challenges have been updated
				SignalChallengesUpdated();
				
                // update item cache
                if (challengeResponse.TxOutput != null)
                {
                    _itemTxClient.UpdateUserCache(challengeResponse.TxOutput);
                }
			}
        }

        public void SignalChallengesUpdated()
        {
			// Invoking an event with no subscribers would throw NullReferenceException, so the
			// check is needed.
			if (OnUpdateAllChallenges != null)
			{
	            OnUpdateAllChallenges();
			}
        }

        /// <summary>
        /// When all three rewarded maps are empty, a MockServiceRequest already marked successful
        /// with a SUCCESS result is returned and no network call is made.
        /// </summary>
        public IServiceRequest<CollectChallengeRewardsResponse> EndChallengeManagement()
        {
            IsWaitingForResponse = true;

            // If we don't have any challenges to collect rewards for, just return an empty response
            if (DailyChallengesClient.RewardedChallenges.Count <= 0 && AchievementsClient.RewardedAchievements.Count <= 0 && MissionChallengeClient.RewardedChallenges.Count <= 0)
            {
                IsWaitingForResponse = false;
                
                var mockResponse = new CollectChallengeRewardsResponse
                {
                    result = BasicResponse.SUCCESS
                };

                return new MockServiceRequest<CollectChallengeRewardsRequest, CollectChallengeRewardsResponse>().WithMockSuccess(mockResponse);
            }
            

            // The id lists are copied from the dictionary keys when the request is built, so later
            // changes to the maps do not alter the body.
            var request = CreatePostServiceRequest<CollectChallengeRewardsRequest, CollectChallengeRewardsResponse>()
                .WithPostBody(new CollectChallengeRewardsRequest
                {
                    dailyChallengeIds = new List<long>(DailyChallengesClient.RewardedChallenges.Keys),
                    missionChallengeIds = new List<long>(MissionChallengeClient.RewardedChallenges.Keys),
                    achievementChallengeIds = new List<long>(AchievementsClient.RewardedAchievements.Keys)
            	})
            	.WithSuccessHandler(resp =>
            	{
					IsWaitingForResponse = false;
					// Local state changes only when the server reports SUCCESS; any other result
					// just clears the waiting flag.
					if(resp.result == BasicResponse.SUCCESS)
					{	
						// Notify the daily challenge client of the reward collection.
						DailyChallengesClient.OnDailyChallengeRewardsCollected();

						// Update the cache with the outcome from the tx record
						_itemTxClient.UpdateUserCache( resp.TxOutput );
        	
						// Pull the inventory for the notification
						for (var i = 0; i < resp.TxOutput.txInstanceOutputs.Length; i++)
						{
							_notificationsClient.UpdateItemDeltas(resp.TxOutput.txInstanceOutputs[i].itemDeltas);
						}
						
						// Emptying these two maps means a later EndChallengeManagement does not
						// send their ids again.
						AchievementsClient.RewardedAchievements.Clear();
						MissionChallengeClient.RewardedChallenges.Clear();
					}
					
				}).WithFailureHandler((request, reason, description) =>
            	{
					// On failure the rewarded maps keep their ids, so the next call sends them
					// again.
					IsWaitingForResponse = false;
					
					return false;
				});;
			
			return request;
        }

        public void ApplyReward(string rewards)
        {
        	// A null result from DeserializeRewards means nothing is credited and OnRewardComplete
        	// is not raised.
        	List<ChallengeItem> ci = ChallengeHelpers.DeserializeRewards(rewards);
        	if (ci == null)
        	{
        		return;
        	}
        	
        	foreach (ChallengeItem i in ci)
        	{
				// Only items with one of these four definition ids are credited to the local
				// inventory; any other reward items in the list are skipped.
				if (i.itemDefId == 3002L || i.itemDefId == 3003L || i.itemDefId == 3000L || i.itemDefId == 3005L)
				{
					ItemInstanceDTO instance;
					InventoryClient.Credit(i.itemDefId, i.quantity, out instance);
				}	
        	}
 
        	// Raised once per ApplyReward call after all credits, even when no item matched.
        	if (OnRewardComplete != null)
        	{
        		OnRewardComplete();
          	}
		}	
    }
}

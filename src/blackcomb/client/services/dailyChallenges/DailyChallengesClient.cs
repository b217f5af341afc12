/*
 * Tracks the current daily challenges in open, completed and rewarded maps keyed by challenge id,
 * and raises events as their status changes. UpdateDailyChallenges takes a fetch response from
 * ChallengesClient. It empties local state when the response carries a previous day's challenges,
 * files each current challenge by status and then replays the previous day's completions and
 * rewards to listeners. MarkQuestForRewardCollection and ResetAllChallenges credit rewards locally
 * through the owning ChallengesClient. OnDailyChallengeRewardsCollected, which ChallengesClient
 * calls after a successful collection, announces each rewarded challenge again.
 */
using System;
using System.Collections.Generic;
using blackcomb.client.services.challenges;
using blackcomb.common.services.challenges;
using blackcomb.common.services.dailyChallenges;

namespace blackcomb.client.services.dailyChallenges
{
    public class DailyChallengesClient
    {
        private readonly ChallengesClient _challengesClient;

        /// <summary>
        /// Raised at the end of every UpdateDailyChallenges call, even when the response or its
        /// daily list is null.
        /// </summary>
        public event Action OnUpdateDailyChallenges;
        /// <summary>
        /// Can fire for the same challenge many times, once on each update that reports it
        /// COMPLETED and again for previous-day entries.
        /// </summary>
        public event Action<DailyChallengeDto> OnDailyChallengeCompleted;
        /// <summary>
        /// Fired by updates, by the previous-day replay and again for each rewarded entry in
        /// OnDailyChallengeRewardsCollected.
        /// </summary>
        public event Action<DailyChallengeDto> OnDailyChallengeRewarded;

        public DailyChallengesClient(ChallengesClient challengesClient)
        {
            _challengesClient = challengesClient;
            OpenChallenges = new Dictionary<long, DailyChallengeDto>();
            CompletedChallenges = new Dictionary<long, DailyChallengeDto>();
            RewardedChallenges = new Dictionary<long, DailyChallengeDto>();
        }

        public Dictionary<long, DailyChallengeDto> OpenChallenges { get; private set; }
        public Dictionary<long, DailyChallengeDto> CompletedChallenges { get; private set; }
        public Dictionary<long, DailyChallengeDto> RewardedChallenges { get; private set; }
        /// <summary>
        /// Set only by ResetAllChallenges and never cleared in this class.
        /// </summary>
        public bool HasReset { get; private set; }
        /// <summary>
        /// Holds the EndDate of the last challenge processed by UpdateDailyChallenges, and keeps
        /// its old value when that list is empty.
        /// </summary>
        public long ChallengeResetTime { get; private set; }

        public void ClearChallenges()
        {
            CompletedChallenges.Clear();
            RewardedChallenges.Clear();
            OpenChallenges.Clear();
        }

        public void UpdateDailyChallenges(FetchChallengeResponse response)
        {
            if (response != null && response.DailyChallenges != null)
            {
                // A non-null previous-day list marks a day rollover, so the old maps are emptied
                // before the new challenges are filed; otherwise entries missing from the response
                // keep their old status.
                if (response.PreviousDailyChallenges != null)
                {
                    ClearChallenges();
                }

                foreach (DailyChallengeDto challenge in response.DailyChallenges)
                {
                    // Each id is removed from the other two maps before it is stored, which keeps
                    // it in one map. Other statuses are skipped but still update
                    // ChallengeResetTime.
                    switch (challenge.Status)
                    {
                        case ChallengeStatus.OPEN:
                            CompletedChallenges.Remove(challenge.Id);
                            RewardedChallenges.Remove(challenge.Id);
                            OpenChallenges[challenge.Id] = challenge;
                            break;
                        case ChallengeStatus.COMPLETED:
                            OpenChallenges.Remove(challenge.Id);
                            RewardedChallenges.Remove(challenge.Id);
                            CompletedChallenges[challenge.Id] = challenge;
                            if (OnDailyChallengeCompleted != null)
                            {
                                OnDailyChallengeCompleted(challenge);
                            }
                            break;
                        case ChallengeStatus.REWARDED:
                            OpenChallenges.Remove(challenge.Id);
                            CompletedChallenges.Remove(challenge.Id);
                            RewardedChallenges[challenge.Id] = challenge;
                            if (OnDailyChallengeRewarded != null)
                            {
                                OnDailyChallengeRewarded(challenge);
                            }
                            break;
                    }

                    // This is overwritten on every pass, so if the challenges end at 100 and then
                    // 200 the value ends as 200; if they come as 200 then 100, it ends as 100.
                    ChallengeResetTime = challenge.EndDate;
                }

                // If day reset send previous daily status
                if (response.PreviousDailyChallenges != null)
                {
                    // Previous-day challenges only drive the events: they are added to no map, and
                    // OPEN ones are ignored.
                    foreach (DailyChallengeDto challenge in response.PreviousDailyChallenges)
                    {
                        switch (challenge.Status)
                        {
                            case ChallengeStatus.COMPLETED:
                                if (OnDailyChallengeCompleted != null)
                                {
                                    OnDailyChallengeCompleted(challenge);
                                }
                                break;
                            case ChallengeStatus.REWARDED:
                                if (OnDailyChallengeRewarded != null)
                                {
                                    OnDailyChallengeRewarded(challenge);
                                }
                                break;
                        }
                    }
                }
            }

            if (OnUpdateDailyChallenges != null)
            {
                OnUpdateDailyChallenges();
            }
        }

        /// <summary>
        /// This loops over RewardedChallenges without changing it. A handler that adds or removes
        /// entries during the callback makes the enumeration throw InvalidOperationException.
        /// </summary>
        public void OnDailyChallengeRewardsCollected()
        {
            foreach (KeyValuePair<long, DailyChallengeDto> challenge in RewardedChallenges)
            {
                if (OnDailyChallengeRewarded != null)
                {
                    OnDailyChallengeRewarded(challenge.Value);
                }
            }
        }

        /// <summary>
        /// Only a completed challenge moves to rewarded, so repeated calls credit at most once. The
        /// server learns of it later, when ChallengesClient.EndChallengeManagement sends the
        /// rewarded ids.
        /// </summary>
        public void MarkQuestForRewardCollection(long challengeId)
        {
            DailyChallengeDto dailyChallenge;
            if (CompletedChallenges.TryGetValue(challengeId, out dailyChallenge))
            {
                CompletedChallenges.Remove(challengeId);
                RewardedChallenges[challengeId] = dailyChallenge;
                _challengesClient.ApplyReward(dailyChallenge.Rewards);
            }
        }

        /// <summary>
        /// Matches on the sim definition id that ChallengeHelpers reads from each challenge rather
        /// than on the dictionary key. It checks open, then completed, then rewarded, and returns
        /// null when nothing matches.
        /// </summary>
        public DailyChallengeDto GetChallengeById(long simDefId)
        {
            foreach (var kvpair in OpenChallenges)
            {
                if (ChallengeHelpers.GetChallengeSimDefId(kvpair.Value.Challenge) == simDefId)
                {
                    return kvpair.Value;
                }
            }

            foreach (var kvpair in CompletedChallenges)
            {
                if (ChallengeHelpers.GetChallengeSimDefId(kvpair.Value.Challenge) == simDefId)
                {
                    return kvpair.Value;
                }
            }

            foreach (var kvpair in RewardedChallenges)
            {
                if (ChallengeHelpers.GetChallengeSimDefId(kvpair.Value.Challenge) == simDefId)
                {
                    return kvpair.Value;
                }
            }
            
            return null;
        }

        /// <summary>
        /// The methods here keep each id in one map, so the sum counts distinct challenges.
        /// </summary>
        public int DailyChallengesCount
        {
            get { return OpenChallenges.Count + CompletedChallenges.Count + RewardedChallenges.Count; }
        }

        /// <summary>
        /// Returns every challenge locally to OPEN with progress "0". Completed ones have their
        /// rewards credited through ApplyReward during the move; rewarded ones are moved without
        /// being credited again.
        /// </summary>
        public void ResetAllChallenges()
        {
            // The values are copied into a list first, because removing from CompletedChallenges
            // while enumerating it would throw InvalidOperationException.
            List<DailyChallengeDto> completedChallengesList = new List<DailyChallengeDto>(CompletedChallenges.Values);

            foreach (DailyChallengeDto completedChallenge in completedChallengesList)
            {
                CompletedChallenges.Remove(completedChallenge.Id);
                OpenChallenges[completedChallenge.Id] = completedChallenge;
				// Get the Reward that this challenge wants to reward on completing and credit the player
                _challengesClient.ApplyReward(completedChallenge.Rewards);

                // The reset is applied after the move, to the same object that is now stored in
                // OpenChallenges.
                completedChallenge.Progress = "0";
                completedChallenge.Status = ChallengeStatus.OPEN;
            }

            // This pass also zeroes the challenges just moved from completed. Changing values does
            // not change the dictionary itself, so it can be enumerated directly.
            foreach (KeyValuePair<long, DailyChallengeDto> openChallenge in OpenChallenges)
            {
                openChallenge.Value.Progress = "0";
            }

            // Rewarded challenges are moved after the open pass, so their progress is reset in
            // their own loop.
            List<DailyChallengeDto> rewardedChallengesList = new List<DailyChallengeDto>(RewardedChallenges.Values);

            foreach (DailyChallengeDto rewardedChallenge in rewardedChallengesList)
            {
                RewardedChallenges.Remove(rewardedChallenge.Id);
                OpenChallenges[rewardedChallenge.Id] = rewardedChallenge;
                rewardedChallenge.Progress = "0";
                rewardedChallenge.Status = ChallengeStatus.OPEN;
            }

            HasReset = true;
            // OnUpdateAllChallenges is raised through the ChallengesClient reached via
            // BlackcombOnlineManager.Instance, not through _challengesClient.
            BlackcombOnlineManager.Instance.Client.ChallengesClient.SignalChallengesUpdated();
        }
    }
}

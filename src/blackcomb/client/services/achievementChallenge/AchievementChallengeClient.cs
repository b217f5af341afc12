/*
 * Keeps the client's local copy of achievement challenges, sorted by status into open, completed
 * and rewarded maps keyed by challenge id. UpdateAchievementChallenges files each entry from a
 * fetch response into the map that matches its status. MarkQuestForRewardCollection moves a
 * completed entry to rewarded and credits its rewards through the shared ChallengesClient, whose
 * EndChallengeManagement later posts the rewarded ids to the server. Lookup by sim definition id
 * and the total count both read across the three status maps.
 */
using System.Collections.Generic;
using blackcomb.client.services.challenges;
using blackcomb.common.services.achievementChallenge;
using blackcomb.common.services.challenges;

namespace blackcomb.client.services.achievementChallenge
{
    public class AchievementChallengeClient
    {
        /// <summary>
        /// Back-reference to the owning client, used in this class only to apply rewards locally.
        /// </summary>
        private readonly ChallengesClient _challengesClient;
        
        public AchievementChallengeClient(ChallengesClient challengesClient)
        {
            _challengesClient = challengesClient;
            OpenAchievements = new Dictionary<long, AchievementChallengeDto>();
            CompletedAchievements = new Dictionary<long, AchievementChallengeDto>();
            RewardedAchievements = new Dictionary<long, AchievementChallengeDto>();
            NewAchievements = new Dictionary<long, AchievementChallengeDto>();
        }

        public Dictionary<long, AchievementChallengeDto> OpenAchievements { get; private set; }
        public Dictionary<long, AchievementChallengeDto> CompletedAchievements { get; private set; }
        public Dictionary<long, AchievementChallengeDto> RewardedAchievements { get; private set; }
        public Dictionary<long, AchievementChallengeDto> NewAchievements { get; private set; }

        /// <summary>
        /// Empties every map, including NewAchievements, so the next update rebuilds state only
        /// from what the response contains.
        /// </summary>
        public void ClearChallenges()
        {
            OpenAchievements.Clear();
            CompletedAchievements.Clear();
            RewardedAchievements.Clear();
            NewAchievements.Clear();
        }

        public void UpdateAchievementChallenges(FetchChallengeResponse response)
        {
            // A null response or a null achievement list leaves all maps untouched, and
            // achievements absent from the response also stay where they are.
            if (response != null && response.AchievementChallenges != null)
            {
                foreach(AchievementChallengeDto achievement in response.AchievementChallenges)
                {
                    // The id is removed from the other two maps before it is stored, so each id
                    // sits in one status map; statuses other than these three are ignored. For
                    // example, id 7 arriving as COMPLETED after being OPEN leaves OpenAchievements
                    // and replaces any older copy in CompletedAchievements.
                    switch(achievement.Status)
                    {
                        case ChallengeStatus.OPEN:
                            CompletedAchievements.Remove(achievement.Id);
                            RewardedAchievements.Remove(achievement.Id);
                            OpenAchievements[achievement.Id] = achievement;
                            break;
                        case ChallengeStatus.COMPLETED:
                            OpenAchievements.Remove(achievement.Id);
                            RewardedAchievements.Remove(achievement.Id);
                            CompletedAchievements[achievement.Id] = achievement;
                            break;
                        case ChallengeStatus.REWARDED:
                            OpenAchievements.Remove(achievement.Id);
                            CompletedAchievements.Remove(achievement.Id);
                            RewardedAchievements[achievement.Id] = achievement;
                            break;
                    }
                }
            }
        }
        
        
        
        /// <summary>
        /// Does nothing unless the id is currently completed, so a second call for the same id
        /// cannot credit the reward twice. The server is not told here; the id is picked up from
        /// RewardedAchievements when ChallengesClient.EndChallengeManagement builds its request.
        /// </summary>
        public void MarkQuestForRewardCollection(long challengeId)
        {
            AchievementChallengeDto achievement;
            if (CompletedAchievements.TryGetValue(challengeId, out achievement))
            {
                CompletedAchievements.Remove(challengeId);
                RewardedAchievements[challengeId] = achievement;
                _challengesClient.ApplyReward(achievement.Rewards);
            }
        }
        
        /// <summary>
        /// The argument is compared with the sim definition id that ChallengeHelpers reads from
        /// each challenge, not with the dictionary key, so this is a linear scan. Open entries win
        /// over completed and completed over rewarded, and null means nothing matched.
        /// </summary>
        public AchievementChallengeDto GetAchievementById (long simDefId) 
        {
            foreach (var kvpair in OpenAchievements)
            {
                if (ChallengeHelpers.GetChallengeSimDefId(kvpair.Value.Challenge) == simDefId)
                {
                    return kvpair.Value;
                }
            }

            foreach (var kvpair in CompletedAchievements)
            {
                if (ChallengeHelpers.GetChallengeSimDefId(kvpair.Value.Challenge) == simDefId)
                {
                    return kvpair.Value;
                }
            }

            foreach (var kvpair in RewardedAchievements)
            {
                if (ChallengeHelpers.GetChallengeSimDefId(kvpair.Value.Challenge) == simDefId)
                {
                    return kvpair.Value;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Only the three status maps are summed; NewAchievements is not counted.
        /// </summary>
        public int AchievementChallengesCount
        {
            get { return OpenAchievements.Count + CompletedAchievements.Count + RewardedAchievements.Count; }
        }
    }
}

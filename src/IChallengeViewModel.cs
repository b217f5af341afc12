using System.Collections.Generic;
using blackcomb.common.services.challenges;

// A challenge (daily, achievement or mission) as the challenge lists show it.
public interface IChallengeViewModel
{
    long SimDefId { get; }
    long ChallengeId { get; }
    string Name { get; }
    string Description { get; }
    int GoalViewValue { get; }
    int ProgressViewValue { get; }
    float NormalizedProgress { get; }
    bool IsComplete { get; }
    bool IsRewarded { get; }
    List<ChallengeItem> Rewards { get; }
    bool HasRewards { get; }
}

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
    int ProgressValue { get; }
    float NormalizedProgress { get; }
    int GoalValue { get; }
    bool IsAvailable { get; }
    bool IsComplete { get; }
    bool IsRewarded { get; }
    Dictionary<string, string> ChallengeType { get; }
    List<ChallengeItem> Rewards { get; }
    long RewardItemDefId { get; }
    long RewardQuantity { get; }
    bool HasRewards { get; }
}

/*
 * Wraps one achievement challenge for display, pairing its tunable definition with the player's
 * server-side progress record. Either constructor fills the same state. One starts from the
 * progress record and resolves the definition, and the other starts from the definition and
 * fetches the record by its ID. Rewards, challenge type and availability are computed once at
 * construction, while Description rebuilds its localized text on every read, choosing a
 * substitution by the challenge type's meta value. Static comparison methods order lists of these
 * view models by claim status, ID, order or progress.
 */
using blackcomb.common.services.achievementChallenge;
using blackcomb.common.services.inventory;
using Lornetro;
using blackcomb.common.services.challenges;
using TalviNia;
using System.Collections.Generic;

public class AchievementChallengeViewModel : IChallengeViewModel
{
    private readonly AchievementChallengeDto dto;
    /// <summary>
    /// goalValue and progressValue are parsed once from strings; a missing or non-numeric string
    /// leaves 0 because TryParse sets the output to 0 on failure.
    /// </summary>
    private int goalValue;
    private int progressValue;
    /// <summary>
    /// In both constructors the view copies equal the raw parsed values; NormalizedProgress and the
    /// view properties read the copies.
    /// </summary>
    private int goalViewValue;
    private int progressViewValue;
    private long simDefId;
    private bool isAvailable;
    private Dictionary<string, string> challengeType;
    private List<ChallengeItem> rewards;
    /// <summary>
    /// Shared by all instances and built once, on the first Description read that finds a meta
    /// value; it maps each meta value to a description kind.
    /// </summary>
    private static Dictionary<string, int> descriptionKinds;

    public AchievementChallengeViewModel(AchievementChallengeDto dto)
    {
        this.SimDefinition = ChallengeHelpers.GetAchievementChallengeSimDef(dto.Challenge);
        this.simDefId = SimDefinition.id;
        this.rewards = ChallengeHelpers.DeserializeRewards(SimDefinition.reward);
        this.challengeType = ChallengeHelpers.DeserializeChallengeType(SimDefinition.challengeType);
        // Availability is evaluated once here, so later changes in what IsGotoAvailable would
        // return are not seen by IsAvailable.
        this.isAvailable = DailyChallenges.IsGotoAvailable(this.challengeType);
        this.dto = dto;
        int.TryParse(this.SimDefinition.challengeGoal, out goalValue);
        int.TryParse(dto.Progress, out progressValue);
        goalViewValue = goalValue;
        progressViewValue = progressValue;
    }

    public AchievementChallengeViewModel(Lornetro.SimAchievementChallengeDefinition simdef)
    {
        simDefId = simdef.id;
        this.SimDefinition = simdef;
        this.rewards = ChallengeHelpers.DeserializeRewards(SimDefinition.reward);
        this.challengeType = ChallengeHelpers.DeserializeChallengeType(SimDefinition.challengeType);
        this.isAvailable = DailyChallenges.IsGotoAvailable(this.challengeType);
        // This constructor gets the progress record from the online manager's achievements client,
        // looked up by the definition's ID.
        this.dto = BlackcombOnlineManager.Instance.Client.ChallengesClient.AchievementsClient.GetAchievementById(simdef.id);
        int.TryParse(this.SimDefinition.challengeGoal, out goalValue);
        int.TryParse(dto.Progress, out progressValue);
        goalViewValue = goalValue;
        progressViewValue = progressValue;
    }

    public Lornetro.SimAchievementChallengeDefinition SimDefinition { get; private set; }
    public AchievementChallengeDto Dto { get { return dto; } }

    public long SimDefId { get { return simDefId; } }
    public long ChallengeId { get { return this.dto.Id; } }
    public string Group { get { return SimDefinition.group; } }
    public int Order { get { return SimDefinition.order; } }
    public string Name { get { return LocManager.Instance.GetLocString(SimDefinition.name); } }

    public string Description { 
        get
        {
            // The meta value stored under a fixed key of the challenge type chooses the wording,
            // with string.Empty passed as the default.
            var metaValue = MetaHelper.ReadMetaValue(challengeType, online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 8224), string.Empty);
            if (metaValue != null)

            {
                if (descriptionKinds == null)
                {
                    // Capacity 7 matches the seven entries. Four different meta values share kind
                    // 3, which has no case of its own and falls to the default branch.
                    descriptionKinds = new Dictionary<string, int>(7)
                    {
                        { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 6625), 0 },
                        { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 6855), 1 },
                        { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 7731), 2 },
                        { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 5688), 3 },
                        { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 5005), 3 },
                        { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 8334), 3 },
                        { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 8396), 3 },
                    };
                }
                int descriptionKind;
                if (descriptionKinds.TryGetValue(metaValue, out descriptionKind))
                {
                    switch (descriptionKind)
                    {
                        case 0:
                            // Sacrifice Tier and type
                            string sacrTierId = string.Empty;
                            // Kind 0 substitutes the localized name of the sacrifice tier whose ID
                            // is stored in the challenge type. int.Parse throws if that entry is
                            // not an integer, and without the entry the description is returned
                            // unsubstituted.
                            if (challengeType.TryGetValue(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 9224), out sacrTierId))
                            {
                                var sacrTier = (SimSacrificeTierDefinition)GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.SacrificeTiers, int.Parse(sacrTierId), 1);
                                return LocManager.Instance.GetSubstitutedLocString(SimDefinition.locDescription, new string[] { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 8581) }, LocManager.Instance.GetLocString(sacrTier.locName));
                            }
                            else
                            {
                                return LocManager.Instance.GetLocString(SimDefinition.locDescription);
                            }
                        case 1:
                            string aaaValue = string.Empty;
                            // Kind 1 works the other way round: when the key is present, the plain
                            // description is returned, and the goal is substituted only when the
                            // key is absent.
                            if (challengeType.TryGetValue(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 9574), out aaaValue))
                            {
                                return LocManager.Instance.GetLocString(SimDefinition.locDescription);
                            }
                            else
                            {
                                return LocManager.Instance.GetSubstitutedLocString(SimDefinition.locDescription, new string[] { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 8436) }, StringFormatter.Format(goalValue));
                            }
                        case 2:
                            // Weekly Async Division
                            var asyncDiv = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.AsyncPVPPeriodRewardData, goalValue, 1) as AsyncPVPPeriodRewardData;
                            return LocManager.Instance.GetSubstitutedLocString(SimDefinition.locDescription, new string[] { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 8546) }, asyncDiv.divisionName);
                        default:
                            // Kind 3, unmatched meta values and a null meta value all end by
                            // substituting the goal as formatted by StringFormatter.
                            return LocManager.Instance.GetSubstitutedLocString(SimDefinition.locDescription, new string[] { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 8478) }, StringFormatter.Format(goalValue));
                    }
                }
                else
                {
                    return LocManager.Instance.GetSubstitutedLocString(SimDefinition.locDescription, new string[] { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 6145) }, StringFormatter.Format(goalValue));
                }
            }
            else
            {
                return LocManager.Instance.GetSubstitutedLocString(SimDefinition.locDescription, new string[] { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 6640) }, StringFormatter.Format(goalValue));
            }
        } 
    }

    public bool IsAvailable { get { return isAvailable; } }

    /// <summary>
    /// Status 1 means complete and 2 means rewarded, so IsComplete and IsRewarded are never both
    /// true for one record.
    /// </summary>
    public bool IsComplete { get { return Dto.Status == 1; } }

    public bool IsRewarded { get { return Dto.Status == 2; } }

    public Dictionary<string, string> ChallengeType { get { return challengeType; } }
    public int GoalViewValue { get { return goalViewValue; } }
    public int ProgressViewValue { get { return progressViewValue; } }
    public int ProgressValue { get { return progressValue; } }
    /// <summary>
    /// A zero or negative goal gives 0 and avoids dividing by zero. Otherwise the result is
    /// progress divided by goal, capped at 1, e.g. 3 of 4 gives 0.75 and 5 of 4 gives 1.
    /// </summary>
    public float NormalizedProgress { get { return (goalViewValue <= 0) ? 0.0f : ((progressViewValue < goalViewValue) ? (float)progressViewValue / goalViewValue : 1.0f); } }
    public int GoalValue { get { return goalValue; } }

    public List<ChallengeItem> Rewards { get { return rewards; } }
    /// <summary>
    /// RewardItemDefId and RewardQuantity read only the first reward, so check HasRewards before
    /// using them; a null or empty list cannot supply one.
    /// </summary>
    public long RewardItemDefId { get { return rewards[0].itemDefId; } }
    public long RewardQuantity { get { return rewards[0].quantity; } }
    public bool HasRewards { get { return rewards != null && rewards.Count > 0; } }

    /// <summary>
    /// Comparison that puts records ready to claim (complete but not rewarded) first. With x ready
    /// and y not, false.CompareTo(true) is -1, so x sorts ahead of y.
    /// </summary>
    public static int StatusSorter(AchievementChallengeViewModel x, AchievementChallengeViewModel y)
    {
        bool yReadyToClaim = y.IsComplete && !y.IsRewarded;
        return yReadyToClaim.CompareTo(x.IsComplete && !x.IsRewarded);
    }

    public static int SimDefIdSorter(AchievementChallengeViewModel x, AchievementChallengeViewModel y)
    {
        return x.SimDefId.CompareTo(y.SimDefId);
    }

    /// <summary>
    /// Ascending by the definition's order value; equal orders compare as 0, so their relative
    /// order is left to the sort that uses this.
    /// </summary>
    public static int SimDefOrderSorter(AchievementChallengeViewModel x, AchievementChallengeViewModel y)
    {
        return x.Order.CompareTo(y.Order);
    }

    public static int SimProgressSorter(AchievementChallengeViewModel x, AchievementChallengeViewModel y)
    {
        // The arguments are swapped so that higher normalized progress sorts first.
        return y.NormalizedProgress.CompareTo(x.NormalizedProgress);
    }
}

/*
 * Presents one daily challenge to the UI by combining its static definition (name, description
 * text, goal, rewards, challenge type) with the server record that carries progress, status and
 * end time. Both constructors resolve the definition and the record, deserialize rewards and
 * challenge type, decide whether the go-to action is available, and parse the goal and progress
 * strings into integers once. Properties then read these cached values, and static comparers order
 * challenges by completion, definition id or progress.
 */
using System;
using System.Collections.Generic;
using TalviNia;
using Lornetro;

using blackcomb.common.services.challenges;
using blackcomb.common.services.dailyChallenges;

using online.common.services.itemtx;

public class DailyChallengeViewModel : IChallengeViewModel
{
	#region Private Members

	private SimDailyChallengesDefinition SimDefinition;

	private DailyChallengeDto dto;
    
    private int goalValue;

    private int progressValue;

    /// <summary>
    /// Copies of goalValue and progressValue taken at construction; NormalizedProgress reads these
    /// copies.
    /// </summary>
    private int goalViewValue;

    private int progressViewValue;

    private long simDefId;

    private bool isAvailable;
    
    private Dictionary<string, string> challengeType;

    private List<ChallengeItem> rewards;

    #endregion
    
    #region Constructors
    
    /// <summary>
    /// Starts from the server record and finds the definition it points to; the definition id is
    /// then taken from that definition.
    /// </summary>
    public DailyChallengeViewModel(DailyChallengeDto dto)
    {
        SimDefinition = ChallengeHelpers.GetDailyChallengeSimDef(dto.Challenge);
        simDefId = SimDefinition.id;
        rewards = ChallengeHelpers.DeserializeRewards(SimDefinition.reward);
        challengeType = ChallengeHelpers.DeserializeChallengeType(SimDefinition.challengeType);
        isAvailable = DailyChallenges.IsGotoAvailable(challengeType);
        this.dto = dto;
        // TryParse leaves 0 when the string is missing or not a number, so an unparsable goal
        // becomes 0 and NormalizedProgress then returns 0.
        int.TryParse(SimDefinition.challengeGoal, out goalValue);
        int.TryParse(dto.Progress, out progressValue);
        goalViewValue = goalValue;
        progressViewValue = progressValue;
    }
    
    /// <summary>
    /// Starts from the definition and fetches the matching server record by the definition id; the
    /// dto.Progress read below assumes that record was found.
    /// </summary>
    public DailyChallengeViewModel(SimDailyChallengesDefinition simdef)
    {
        simDefId = simdef.id;
        SimDefinition = simdef;
        rewards = ChallengeHelpers.DeserializeRewards(SimDefinition.reward);
        challengeType = ChallengeHelpers.DeserializeChallengeType(SimDefinition.challengeType);
        isAvailable = DailyChallenges.IsGotoAvailable(challengeType);
        dto = BlackcombOnlineManager.Instance.Client.ChallengesClient.DailyChallengesClient.GetChallengeById(simdef.id);
        int.TryParse(SimDefinition.challengeGoal, out goalValue);
        int.TryParse(dto.Progress, out progressValue);
        goalViewValue = goalValue;
        progressViewValue = progressValue;
    }
    
    #endregion
    
    #region Public Members
    
    public DailyChallengeDto Dto
    {
        get { return dto; }
    }
    
    public long SimDefId
    {
        get { return simDefId; }
    }
    
    public long ChallengeId
    {
        get { return this.dto.Id; }
    }
    
    public string Name
    {
        get { return LocManager.Instance.GetLocString(SimDefinition.name); }
    }
    
    public string Description
    {
        get
        {
            // Inserts the goal, formatted by StringFormatter, into the localised description.
            return LocManager.Instance.GetSubstitutedLocString(SimDefinition.locDescription, new string[] { "" }, new object[] { StringFormatter.Format(goalValue) }, true);
        }
    }
    
    public int GoalViewValue
    {
        get
        {
            return goalViewValue;
        }
    }
    
    public int ProgressViewValue
    {
        get { return progressViewValue; }
    }
    
    public int ProgressValue
    {
        get
        {
            return progressValue;
        }
    }
    
    public float NormalizedProgress
    {
        // Returns 0 for a goal of 0 or less, which avoids dividing by zero, and caps at 1:
        // progress 3 of goal 10 gives 0.3, progress 12 of goal 10 gives 1.
        get { return goalViewValue <= 0 ? 0 : progressViewValue < goalViewValue ? (((float)progressViewValue) / (float)goalViewValue) : 1; }
    }
    
    public int GoalValue
    {
        get
        {
            return goalValue;
        }
    }
    
    public long ChallengeEndTime
    {
        get
        {
            return dto.EndDate;
        }
    }
    
    public bool IsAvailable
    {
        get
        {
            return isAvailable;
        }
    }
    
    /// <summary>
    /// Status is read from the record on each call, unlike progress, which was parsed once at
    /// construction.
    /// </summary>
    public bool IsComplete
    {
        get { return Dto.Status == Role.Challenge_Completed; }
    }
    
    public bool IsRewarded
    {
        get { return Dto.Status == Role.Challenge_Rewarded; }
    }
    
    public Dictionary<string, string> ChallengeType
    {
        get { return challengeType; }
    }
    
    public List<ChallengeItem> Rewards
    {
        get
        {
            return rewards;
        }
    }
    
    /// <summary>
    /// Only the first reward is read, and one must exist; check HasRewards before using this or
    /// RewardQuantity.
    /// </summary>
    public long RewardItemDefId
    {
        get { return rewards[0].itemDefId; }
    }
    
    public long RewardQuantity
    {
        get { return rewards[0].quantity; }
    }
    
    public bool HasRewards
    {
        get { return rewards != null && rewards.Count > 0; }
    }
    
    /// <summary>
    /// Completed challenges sort first because the operands are swapped and true compares above
    /// false.
    /// </summary>
    public static int StatusSorter(DailyChallengeViewModel x, DailyChallengeViewModel y)
    {
        return y.IsComplete.CompareTo(x.IsComplete);
    }
    
    public static int SimDefSorter(DailyChallengeViewModel x, DailyChallengeViewModel y)
    {
        return x.SimDefId.CompareTo(y.SimDefId);
    }
    
    public static int SimProgressSorter(DailyChallengeViewModel x, DailyChallengeViewModel y)
    {
        // Highest normalized progress comes first.
        return y.NormalizedProgress.CompareTo(x.NormalizedProgress);
    }
    #endregion
}

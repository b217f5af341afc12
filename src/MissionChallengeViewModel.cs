/*
 * Builds the view data for one mission challenge from its definition and the matching server
 * record, fetched once in the constructor. The constructor parses reward and challenge-type data,
 * reads the goal and progress as integers, and caches them in fields that the read-only properties
 * expose. Description picks a text builder by the "missionType" entry, and each builder fills a
 * localized template by pairing placeholder tokens with display names looked up from the
 * challenge-type entries. Static comparers let lists of these models be sorted by completion,
 * definition id, order or progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lornetro;
using TalviNia;
using blackcomb.common.services.challenges;
using blackcomb.common.services.inventory;
using blackcomb.common.services.missionChallenge;

public class MissionChallengeViewModel : IChallengeViewModel
{
    /// <summary>
    /// Server record returned by the mission challenge client for this definition's id; the status
    /// and id properties read it.
    /// </summary>
    MissionChallengeDto dto;
    int goalValue;
    int progressValue;
    /// <summary>
    /// Set equal to goalValue in the constructor and never changed afterwards; NormalizedProgress
    /// divides by it.
    /// </summary>
    int goalViewValue;
    int progressViewValue;
    long simDefId;
    bool isAvailable;

    Dictionary<string, string> challengeType;
    List<ChallengeItem> rewards;

    /// <summary>
    /// SimDefinition must be assigned before rewards and challengeType are deserialized, because
    /// both read from it, and challengeType must exist before IsGotoAvailable is called.
    /// </summary>
    public MissionChallengeViewModel(SimMissionChallengesDefinition simdef)
    {
        simDefId = simdef.id;
        SimDefinition = simdef;

        // make model lists
        rewards = ChallengeHelpers.DeserializeRewards(SimDefinition.reward);
        challengeType = ChallengeHelpers.DeserializeChallengeType(SimDefinition.challengeType);

        isAvailable = DailyChallenges.IsGotoAvailable(challengeType);

        // view values
        dto = BlackcombOnlineManager.Instance.Client.ChallengesClient.MissionChallengeClient.GetChellengeById(simdef.id);

        // TryParse leaves the value at 0 when the text is not a whole number, so an unparsable
        // goal makes NormalizedProgress return 0.
        int.TryParse(SimDefinition.challengeGoal, out goalValue);
        int.TryParse(dto.Progress, out progressValue);

        goalViewValue = goalValue;
        progressViewValue = progressValue;
    }

    #region IChallengeViewModel

    public SimMissionChallengesDefinition SimDefinition { get; private set; }

    public MissionChallengeDto Dto
    {
        get { return dto; }
    }

    public long SimDefId
    {
        get { return simDefId; }
    }

    public long ChallengeId
    {
        get { return dto.Id; }
    }

    public string Group
    {
        get { return SimDefinition.group; }
    }

    public int Order
    {
        get { return SimDefinition.order; }
    }

    public string Name
    {
        get { return LocManager.Instance.GetLocString(SimDefinition.name);  }    
    }

    List<string> GetNames(int count, string name)
    {
        List<string> names = new List<string>();

        if (count > 1)
        {
            int i;
            for (i = 0; i < count; i++)
            {
                names.Add("@" + name + i + "@");
            }
        }
        else 
        {
            names.Add("@" + name + "@");
        }

        return names;
    }

    /// <summary>
    /// Turns each id into a display string taken from the tunable object's locName, or from its
    /// name when locName is empty; int.Parse throws if an id is not numeric.
    /// </summary>
    List<object> GetValues(string[] ids, SimDataTypes simDataType)
    {
        List<object> values = new List<object>();

        int i;
        for (i = 0; i < ids.Length; i++)
        {
            SimTunableObject obj = GameLoader.DataManager.GetTunableObjectOfType(simDataType, int.Parse(ids[i]), 1);

            string locString = string.IsNullOrEmpty(obj.locName) ? obj.name : obj.locName;
            values.Add(locString);
        }

        return values;
    }

    /// <summary>
    /// Adds nothing when the key is missing, its value is empty, or the value is "any" in any
    /// letter case after trimming; otherwise it splits the ids and appends tokens and values in the
    /// same order, keeping the two lists aligned by index.
    /// </summary>
    void AddNamesValues(List<string> names, List<object> values, string challengeTypeKey, string name, SimDataTypes simDataType)
    {
        string value = string.Empty;
        if (challengeType.TryGetValue(challengeTypeKey, out value) && 
            !string.IsNullOrEmpty(value) && 
            value.Trim().ToLower() != "any")
        {
            // Both '|' and '&' act as separators, so "12|15" and "12&15" each give the two ids
            // "12" and "15".
            string[] ids = value.Split('|', '&');

            List<object> valuesList = GetValues(ids, simDataType);
            if (valuesList.Count > 0)
            {
                names.AddRange(GetNames(valuesList.Count, name));
                values.AddRange(valuesList);
            }
        }
    }

    /// <summary>
    /// Unlike GetValues, these entries are localization keys that are passed straight to LocManager
    /// and are not parsed as numbers.
    /// </summary>
    List<object> GetClassTypes(string[] ids)
    {
        List<object> values = new List<object>();

        int i;
        for (i = 0; i < ids.Length; i++)
        {
            values.Add(LocManager.Instance.GetLocString(ids[i]));
        }

        return values;
    }

    void AddClassType(List<string> names, List<object> values, string challengeTypeKey, string name)
    {
        string value = string.Empty;
        if (challengeType.TryGetValue(challengeTypeKey, out value) && 
            !string.IsNullOrEmpty(value) && 
            value.Trim().ToLower() != "any")
        {
            string[] ids = value.Split('|', '&');
            List<object> valuesList = GetClassTypes(ids);
            if (valuesList.Count > 0)
            {
                names.AddRange(GetNames(valuesList.Count, name));
                values.AddRange(valuesList);
            }
        }
    }

    string GetUseSkillDescription()
    {
        List<string> names = new List<string>();
        List<object> values = new List<object>();

        AddNamesValues(names, values, "skills", "power",     SimDataTypes.Effects);
        AddNamesValues(names, values, "quests", "quest",     SimDataTypes.Quest);
        AddNamesValues(names, values, "worlds", "world",     SimDataTypes.World);
        AddNamesValues(names, values, "opponents", "opponent", SimDataTypes.Characters);
        AddNamesValues(names, values, "characters", "character", SimDataTypes.Characters);
        AddClassType(names, values, "classTypes", "classType");
        AddClassType(names, values, "companionClasses", "class");

        // The goal token is always added last, after all the optional entries.
        names.Add("@goal@");
        values.Add(StringFormatter.Format(goalValue));

        return LocManager.Instance.GetSubstitutedLocString(SimDefinition.locDescription, names.ToArray(), values.ToArray(), true);
        
    }

    string GetUseCharacterDescription()
    {
        List<string> names = new List<string>();
        List<object> values = new List<object>();

        AddNamesValues(names, values, "quests", "quest", SimDataTypes.Quest);
        AddNamesValues(names, values, "worlds", "world", SimDataTypes.World);
        AddNamesValues(names, values, "opponents", "opponent", SimDataTypes.Characters);
        AddNamesValues(names, values, "characters", "character", SimDataTypes.Characters);
        AddClassType(names, values, "classTypes", "classType");
        AddClassType(names, values, "companionClasses", "class");

        names.Add("@goal@");
        values.Add(StringFormatter.Format(goalValue));

        return LocManager.Instance.GetSubstitutedLocString(SimDefinition.locDescription, names.ToArray(), values.ToArray(), true);
        
    }

    string GetEquipTalismanSetDescription()
    {
        List<string> names = new List<string>();
        List<object> values = new List<object>();

        AddNamesValues(names, values, "talismans", "talisman", SimDataTypes.Talisman);
        AddNamesValues(names, values, "quests", "quest", SimDataTypes.Quest);
        AddNamesValues(names, values, "worlds", "world", SimDataTypes.World);
        AddNamesValues(names, values, "characters", "character", SimDataTypes.Characters);
        AddClassType(names, values, "classTypes", "classType");
        AddClassType(names, values, "companionClasses", "class");

        names.Add("@goal@");
        values.Add(StringFormatter.Format(goalValue));

        return LocManager.Instance.GetSubstitutedLocString(SimDefinition.locDescription, names.ToArray(), values.ToArray(), true);
        
    }

    /// <summary>
    /// Same as GetEquipTalismanSetDescription except that talismans are left out of the
    /// substitution.
    /// </summary>
    string WinWithTalismanSetDescription()
    {
        List<string> names = new List<string>();
        List<object> values = new List<object>();

        AddNamesValues(names, values, "quests", "quest", SimDataTypes.Quest);
        AddNamesValues(names, values, "worlds", "world", SimDataTypes.World);
        AddNamesValues(names, values, "characters", "character", SimDataTypes.Characters);
        AddClassType(names, values, "classTypes", "classType");
        AddClassType(names, values, "companionClasses", "class");

        names.Add("@goal@");
        values.Add(StringFormatter.Format(goalValue));

        return LocManager.Instance.GetSubstitutedLocString(SimDefinition.locDescription, names.ToArray(), values.ToArray(), true);
        
    }

    public string Description
    {
        get
        {
            // An unknown or missing missionType falls through to the default case and gives an
            // empty description.
            string missionType = MetaHelper.ReadMetaValue(challengeType, "missionType", string.Empty, false);
            switch (missionType)
            {
                case "useSkill":
                    return GetUseSkillDescription();

                case "useCharacter":
                    return GetUseCharacterDescription();

                case "equipTalismanSet":
                    return GetEquipTalismanSetDescription();

                case "winWithTalismanSet":
                    return WinWithTalismanSetDescription();

                default:
                     return string.Empty;
            }
        }

    }

    public bool IsAvailable 
    {
        get { return isAvailable;  }        
    }

    public bool IsComplete
    {
        // Both status checks read the dto fetched in the constructor, so they report the status as
        // it stood when the model was built.
        get { return Dto.Status == ChallengeStatus.COMPLETED; }
    }

    public bool IsRewarded
    {
        get { return Dto.Status == ChallengeStatus.REWARDED; }
    }

    public Dictionary<string, string> ChallengeType
    {
        get
        {
            return challengeType;
        }
    }

    public int GoalViewValue
    {
        get { return goalViewValue; }
    }

    public int ProgressViewValue
    {
        get {return progressViewValue;}
    }

    public int ProgressValue
    {
        get { return progressValue; }
    }

    public float NormalizedProgress
    {
        get
        {
            // For a goal of 10 and progress of 4 the result is 0.4; progress of 12 is capped at
            // 1.0; a goal of 0 or less gives 0.
            return goalViewValue > 0 ?
                    progressViewValue < goalViewValue ? (float)progressViewValue / (float)goalViewValue : 1.0f
                    : 0.0f; // this is ensure to avoid division by 0;
        }
    }

    public int GoalValue
    {
        get { return goalValue; }
    }

    #endregion

    #region Rewards

    public List<ChallengeItem> Rewards
    {
        get { return rewards;}
    }

    public long RewardItemDefId
    {
        // Reads only the first reward; HasRewards tells whether a first entry exists before this
        // is read.
        get { return rewards[0].itemDefId;    }
    }

    public long RewardQuantity
    {
        get { return rewards[0].quantity; }
    }

    public bool HasRewards
    {
        get { return this.rewards != null && this.rewards.Count > 0;}
    }

    #endregion

    #region Sorters

    /// <summary>
    /// Because y is compared to x, completed challenges (true) sort ahead of incomplete ones.
    /// </summary>
    public static int StatusSorter(MissionChallengeViewModel x, MissionChallengeViewModel y)
    {
        return y.IsComplete.CompareTo(x.IsComplete);
    }

    public static int SimDefIdSorter(MissionChallengeViewModel x, MissionChallengeViewModel y)
    {
        return x.SimDefId.CompareTo(y.SimDefId);
    }

    public static int SimDefOrderSorter(MissionChallengeViewModel x, MissionChallengeViewModel y)
    {
        return x.Order.CompareTo(y.Order);
    }

    public static int SimProgressSorter(MissionChallengeViewModel x, MissionChallengeViewModel y)
    {
        // Arguments are reversed here too, so higher normalized progress sorts first.
        return y.NormalizedProgress.CompareTo(x.NormalizedProgress);
    }

    #endregion

}

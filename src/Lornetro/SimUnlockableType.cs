/*
 * Base for records whose visibility and unlock state come from progression scripts. The reveal and
 * unlock strings are used as keys into DataManager.ProgressionScriptsIndex, and EvaluateScripts
 * passes the found script to ProgressionEvaluator with the quest state. Clear, completion,
 * objective and play-count queries look up this record's quest index by name and ask the
 * IBlackcombQuest.
 */
using System;
using System.Collections.Generic;

namespace Lornetro
{
  [Serializable]
  public abstract class SimUnlockableType : SimModifierType
  {
    public string encodedRevealScript;
    public string encodedUnlockScript;
    public SimLockState defaultState;

    public SimUnlockableType(SimDataTypes dataType) : base(dataType)
    {
    }

    [common.x.tinyjson.Exclude]
    public bool IsVisible(IBlackcombQuest ibq)
    {
      // A Locked default returns visible without running the reveal script; otherwise the reveal
      // script decides, and with no script the record is visible.
      if (defaultState == SimUnlockableDefaultState.Locked)
      {
        return true;
      }
      if (!string.IsNullOrEmpty(this.encodedRevealScript))
      {
        return this.EvaluateScripts(this.encodedRevealScript, ibq, null);
      }
      return true;
    }

    [common.x.tinyjson.Exclude]
    public bool IsUnlocked(IBlackcombQuest ibq, List<ProgressionFunctionInfo> outputInfo = null)
    {
      // Locked with no unlock script is always locked; any unlock script decides regardless of the
      // default state; with no script and no Locked default the record is unlocked.
      if (defaultState == SimUnlockableDefaultState.Locked && string.IsNullOrEmpty(encodedUnlockScript))
      {
        return false;
      }
      if (!string.IsNullOrEmpty(encodedUnlockScript))
      {
        return this.EvaluateScripts(this.encodedUnlockScript, ibq, outputInfo);
      }
      return true;
    }

    // Useful for skull quest icons where CommitedProgress is lost if quest is active
    public bool IsSkullUnlocked(IBlackcombQuest ibq, int cachedSkullValue, List<ProgressionFunctionInfo> outputInfo = null)
    {
      if (defaultState == SimUnlockableDefaultState.Locked && string.IsNullOrEmpty(encodedUnlockScript))
      {
        return false;
      }
      if (string.IsNullOrEmpty(encodedUnlockScript) == false)
      {
        // Same rules as IsUnlocked, but the cached skull value is handed to the evaluator.
        return this.EvaluateScripts(this.encodedUnlockScript, ibq, outputInfo, cachedSkullValue);
      }
      return true;
    }

    public virtual bool IsCleared(IBlackcombQuest ibq)
    {
      // The indexer throws if this record's name has no quest index.
      int questIndex = DataManager.QuestIndex[name];
      return ibq.IsCleared(new int[] { questIndex });
    }

    public virtual bool IsComplete(IBlackcombQuest ibq)
    {
      int questIndex = DataManager.QuestIndex[name];
      return ibq.IsComplete(new int[] { questIndex });
    }

    public virtual bool HasBeenPlayed(IBlackcombQuest ibq)
    {
      // Goes through the virtual NumberOfPlays, so an override there also changes this result.
      return NumberOfPlays(ibq) > 0;
    }

    public void GetObjectives(IBlackcombQuest ibq, out bool obj1, out bool obj2, out bool obj3)
    {
      int questIndex = DataManager.QuestIndex[name];
      ibq.GetObjectives(questIndex, out obj1, out obj2, out obj3);
    }

    public virtual int NumberOfPlays(IBlackcombQuest ibq)
    {
      int questIndex = DataManager.QuestIndex[name];
      return ibq.NumberOfPlays(questIndex);
    }

    protected bool EvaluateScripts(string encodedString, IBlackcombQuest ibq, List<ProgressionFunctionInfo> outputInfo = null, int cachedValue = -1)
    {
      // The encoded string is itself the key, so a string not in the index throws.
      SimProgressionScriptDefinition script = this.DataManager.ProgressionScriptsIndex[encodedString];
      return ProgressionEvaluator.Evaluate(this.DataManager, script, ibq, outputInfo, cachedValue);
    }
  }
}

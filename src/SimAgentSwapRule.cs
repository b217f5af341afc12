/*
 * A swap trigger: a SwapTriggerClause name, a target and a sequence, with a runtime Counter marked
 * Exclude.
 */
using System;
using common.x.tinyjson;
using GARLETOR;

[Serializable]
public class SimAgentSwapRule
{
    [StringDropDown(typeof(SwapTriggerClause))]
    public string Rule;
    public int TargetValue;
    public int Sequence;

    [Exclude]
    public fpInt32 Counter;

    public SimAgentSwapRule Clone()
    {
        return new SimAgentSwapRule { Rule = Rule, TargetValue = TargetValue, Sequence = Sequence, Counter = Counter };
    }

    public bool IsReached
    {
        get
        {
            // A TargetValue of 0 or less is never reached.
            return TargetValue > 0 && Counter >= TargetValue;
        }
    }
}

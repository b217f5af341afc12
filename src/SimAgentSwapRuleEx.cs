/*
 * Copies a rule list by cloning each rule, so the copy's counters change apart from the originals;
 * a null list gives an empty one.
 */
using System.Collections.Generic;

public static class SimAgentSwapRuleEx
{
    public static List<SimAgentSwapRule> Clone(List<SimAgentSwapRule> rules)
    {
        List<SimAgentSwapRule> copy = new List<SimAgentSwapRule>(rules == null ? 0 : rules.Count);
        if (rules != null)
        {
            foreach (SimAgentSwapRule rule in rules)
            {
                copy.Add(rule.Clone());
            }
        }
        return copy;
    }
}

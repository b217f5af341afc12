/*
 * Holds what a swap passive does when its rules end: a swap direction and effect bundles for
 * success and for failure. Clone gives new lists holding the same SimEffectBundle objects.
 */
using System;
using System.Collections.Generic;
using Lornetro;

[Serializable]
public class SimAgentSwapRuleOutcome
{
    /// <summary>
    /// Success defaults to NEXT, failure to NONE.
    /// </summary>
    public AgentSwapDirection onSuccessSwapTo = AgentSwapDirection.NEXT;
    public AgentSwapDirection onFailureSwapTo = AgentSwapDirection.NONE;
    public List<SimEffectBundle> onSwapRulesSuccess = new List<SimEffectBundle>();
    public List<SimEffectBundle> onSwapRulesFail = new List<SimEffectBundle>();

    public SimAgentSwapRuleOutcome Clone()
    {
        return new SimAgentSwapRuleOutcome
        {
            onSuccessSwapTo = onSuccessSwapTo,
            onFailureSwapTo = onFailureSwapTo,
            onSwapRulesSuccess = new List<SimEffectBundle>(onSwapRulesSuccess),
            onSwapRulesFail = new List<SimEffectBundle>(onSwapRulesFail),
        };
    }
}

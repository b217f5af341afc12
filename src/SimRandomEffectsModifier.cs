using Lornetro;
using GARLETOR;
using SimUtil;
using System;
using System.Collections.Generic;

/// <summary>
/// Direction of Random Effects Behaviors will be, this behavior should only be used for Failure cases. So there are no customable "effects" per bundle here (like SimProcessEffectModifiers), only Failure result/s and their odds of happening. Please bear in mind, adding a new "result" to these odds will affect the odds of the other options > so, proceed with caution when adding objects on workshop :) 
/// </summary>
[Serializable]
public class SimRandomEffectsModifier : SimEffectBehaviour
{
    public bool influencedByInteraction;
    [ReorderableList]
    public List<SimEffectBundle> randomEffects;
    public List<int> randomWeights = new List<int>();

    public SimRandomEffectsModifier() { }

    #region ========== Clone ==========

    public SimRandomEffectsModifier(SimRandomEffectsModifier copyFrom) : base(copyFrom)
    {
        influencedByInteraction = copyFrom.influencedByInteraction;
        randomWeights = copyFrom.randomWeights != null ? new List<int>(copyFrom.randomWeights) : null;
        randomEffects = copyFrom.randomEffects.Clone();
    }

    public override SimEventBehaviour Clone()
    {
        var clone = new SimRandomEffectsModifier(this);
        return clone;
    }

    #endregion

    public override void OnInvoke(BlackSimManager simManager)
    {
        HandleEffectBundle(simManager);
        base.OnInvoke(simManager);
    }


    /// <summary>
    /// will process effect bundle based on weighted random (if weights are in place), or plain random if there are no weights
    /// </summary>
    private void HandleEffectBundle(BlackSimManager simManager)
    {
        var selfAgent = simManager.GetAgentByID(instance.selfId);
        if (randomEffects != null && randomEffects.Count > 0)
        {
            var toApply = 0;
            if (randomWeights != null && randomWeights.Count > 0)
            {
                ApplyInteractionInfluence(influencedByInteraction);
                var sum = SimUtils.SumOfList(randomWeights);
                var randomWt = simManager.Rng.Next(0, sum);
                toApply = GetWeightedIndex(randomWt);
            }
            else
            {
                toApply = simManager.Rng.Next(0, randomEffects.Count);
            }

            if (toApply >= randomEffects.Count)
            {
                ShowKicker(simManager, CommonLanguageKeys.kFw_blackhole_nothing, false, null);
            }
            else
            {
                var effectBundle = randomEffects[toApply];
                var amount = SimBaseStatUtils.CalculateEffectTotal(simManager, parameters, instance);
                SimBaseStatUtils.ProvokeEffect(simManager, effectBundle, selfAgent, this, amount);
                ShowKicker(simManager);
            }
        }
    }

    private int GetWeightedIndex(int randomWt)
    {
        var curWt = 0;
        for (var i = 0; i < randomWeights.Count; i++)
        {
            curWt += randomWeights[i];
            if (curWt > randomWt)
            {
                return i;
            }
        }

        return 0;
    }

    private void ApplyInteractionInfluence(bool isInfluenced)
    {
        if (isInfluenced)
        {
            switch (parameters.hitQualityResult)
            {
                case InteractionResultType.GOOD:
                    ReduceNothingChancePercent(fpInt32.kHalf);
                    break;
                case InteractionResultType.PERFECT:
                    ReduceNothingChancePercent(fpInt32.kZero);
                    break;
            }
        }
    }

    private void ReduceNothingChancePercent(fpInt32 chanceAmount)
    {
        for (var i = randomEffects.Count; i < randomWeights.Count; i++)
        {
            randomWeights[i] = ((fpInt32)randomWeights[i] * chanceAmount).ToInt();
        }
    }
}

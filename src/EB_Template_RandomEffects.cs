/*
 * Holds a SimRandomEffectsModifier as the tunable object of an event behaviour asset. The setter
 * uses a direct cast, so passing a different SimTunableObject type throws.
 */
using Lornetro;
using UnityEngine;

[System.Serializable]
public class EB_Template_RandomEffects : EventBehaviourScriptableObject
{
    [SerializeField]
    public SimRandomEffectsModifier simRandomEffectModifier;

    public override SimTunableObject GetTunableObject()
    {
        return simRandomEffectModifier;
    }

    public override void SetTunableObject(SimTunableObject data)
    {
        simRandomEffectModifier = (SimRandomEffectsModifier)data;
    }

    public static void getHighSpenderProbability()
    {
    }
}

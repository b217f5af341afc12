/*
 * Holds a SimReviveModifier as this asset's tunable object, read and replaced through the two
 * overrides; the setter's direct cast throws on other types.
 */
using Lornetro;
using UnityEngine;

[System.Serializable]
public class EB_Template_Revive : EventBehaviourScriptableObject
{
    [SerializeField]
    public SimReviveModifier simReviveBehaviour;

    public override SimTunableObject GetTunableObject()
    {
        return simReviveBehaviour;
    }

    public override void SetTunableObject(SimTunableObject data)
    {
        simReviveBehaviour = (SimReviveModifier) data;
    }
}

/*
 * Wraps a SimAllyBlockBehaviour so it can be stored as a serializable Unity asset; the get and set
 * overrides hand that behaviour out and replace it.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;
using Lornetro;

[System.Serializable]
public class EB_Ally_Passive_Block : EventBehaviourScriptableObject
{
    [SerializeField]
    public SimAllyBlockBehaviour simAllyBlockBehaviour;

    #region IEventBehaviourScriptableObject implementation
    public override SimTunableObject GetTunableObject()
    {
        return simAllyBlockBehaviour;
    }

    public override void SetTunableObject(SimTunableObject data)
    {
        // An explicit cast throws InvalidCastException for any other SimTunableObject subtype,
        // while a null argument passes through and clears the field.
        simAllyBlockBehaviour = (SimAllyBlockBehaviour) data;
    }
    #endregion
}

/*
 * Holds a SimAllyEnergizeBehaviour as a serializable Unity asset and exposes it through the
 * tunable-object get and set overrides.
 */
using UnityEngine;
using System.Xml.Serialization;
using Lornetro;

[System.Serializable]
public class EB_Ally_Passive_Energize : EventBehaviourScriptableObject
{
    [SerializeField]
    public SimAllyEnergizeBehaviour simAllyEnergizeBehaviour;


    public override SimTunableObject GetTunableObject()
    {
        return simAllyEnergizeBehaviour;
    }

    public override void SetTunableObject(SimTunableObject data)
    {
        // Passing a different SimTunableObject subtype makes the cast throw; null simply clears
        // the field.
        simAllyEnergizeBehaviour = (SimAllyEnergizeBehaviour) data;
    }
}

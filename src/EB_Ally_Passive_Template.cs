/*
 * Stores a SimPassiveTemplateBehaviour inside a serializable Unity asset, so the generic get and
 * set overrides can read it or swap it for another instance.
 */
using UnityEngine;
using System.Xml.Serialization;
using Lornetro;

[System.Serializable]
public class EB_Ally_Passive_Template : EventBehaviourScriptableObject
{
    [UnityEngine.SerializeField]
    public SimPassiveTemplateBehaviour simPassiveTemplateBehaviour;

    #region IEventBehaviourScriptableObject implementation
    public override SimTunableObject GetTunableObject()
    {
        return simPassiveTemplateBehaviour;
    }

    public override void SetTunableObject(SimTunableObject data)
    {
        // The cast requires data to be a SimPassiveTemplateBehaviour or null; any other subtype
        // throws.
        simPassiveTemplateBehaviour = (SimPassiveTemplateBehaviour) data;
    }
    #endregion
}

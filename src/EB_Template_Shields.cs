/*
 * Wraps a SimShieldEffectModifier as an editable asset, handing it out and taking it back through
 * the tunable-object accessors.
 */
using UnityEngine;

[System.Serializable]
public class EB_Template_Shields : EventBehaviourScriptableObject {

    [SerializeField]
    public SimShieldEffectModifier simShieldModifier;
		
	override public Lornetro.SimTunableObject GetTunableObject( ) {
		return simShieldModifier;
	}
	
	override public void SetTunableObject( Lornetro.SimTunableObject data ) {
		simShieldModifier = (SimShieldEffectModifier)data;
	}

}

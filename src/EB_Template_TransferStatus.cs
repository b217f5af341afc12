/// <summary>
/// Wraps a SimTransferStatusBehaviour as an editable asset; the setter casts the incoming tunable
/// object, so any other type throws.
/// </summary>
[System.Serializable]
public class EB_Template_TransferStatus : EventBehaviourScriptableObject {

    [UnityEngine.SerializeField]
    public SimTransferStatusBehaviour simTransStatusModifier;
	
	override public Lornetro.SimTunableObject GetTunableObject( ) {
		return simTransStatusModifier;
	}
	
	override public void SetTunableObject( Lornetro.SimTunableObject data ) {
		simTransStatusModifier = (SimTransferStatusBehaviour)data;
	}
}

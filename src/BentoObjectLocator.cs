using UnityEngine;

/// <summary>
/// Sits on the BentoObjects prefab and points at its five Bento services.
/// </summary>
public class BentoObjectLocator : MonoBehaviour
{
	public BentoAccount bentoAccount;
	public BentoAssets bentoAssets;
	public BentoSocial bentoSocial;
	public BentoAnalytics bentoAnalytics;
	public BentoAddonHooks bentoAddonHooks;
}

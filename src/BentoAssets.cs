using UnityEngine;

/// <summary>
/// Bento's asset service: the keys of the bundles the online services ship.
/// </summary>
public class BentoAssets : MonoBehaviour
{
	public const string BASE_ONLINE_TUNING_BUNDLE_ASSETS_KEY = "online_tuning";
}

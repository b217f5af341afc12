using UnityEngine;

/// <summary>
/// A Bento service of the BentoObjects prefab; it has nothing to reach in this build, so initialising it is logged.
/// </summary>
public class BentoAnalytics : MonoBehaviour
{

	public void Initialize()
	{
		Debug.Log("BentoAnalytics: initialized");
	}
}

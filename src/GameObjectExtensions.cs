using UnityEngine;

/// <summary>
/// Extension methods on game objects that the game's scripts call.
/// </summary>
public static class GameObjectExtensions
{
	// Sets the object's active state where it has an object and the state changes.
	public static void SafeSetActive(this GameObject gameObject, bool active)
	{
		if (gameObject != null && gameObject.activeSelf != active)
		{
			gameObject.SetActive(active);
		}
	}

	// The first T on the object or any of its parents.
	public static T GetComponentInParents<T>(this GameObject gameObject) where T : Component
	{
		for (Transform t = gameObject.transform; t != null; t = t.parent)
		{
			T found = t.GetComponent<T>();
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static void SetLayersInChildren(this GameObject gameObject, int layer)
	{
		gameObject.layer = layer;
		foreach (Transform child in gameObject.transform)
		{
			child.gameObject.SetLayersInChildren(layer);
		}
	}

	// The first descendant with the name, searched depth first.
	public static Transform FindChildRecursively(this Transform transform, string name)
	{
		GameObject found = GameObjectHelpers.FindChildRecursively(transform.gameObject, name);
		return found != null ? found.transform : null;
	}
}

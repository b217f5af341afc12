using UnityEngine;

// Class: InventoryBasePanel
//
// One of the tabs of a character's inventory panel (stats, skills,
// talismans): shown when its tab is chosen, disabled when another one is.
//
public class InventoryBasePanel : MonoBehaviour
{
	public virtual void DisablePanel()
	{
		gameObject.SetActive(false);
	}
}

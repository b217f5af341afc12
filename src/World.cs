using System.Collections;
using Lornetro;
using UnityEngine;

// One world of a space map: its definition, its place on the map, and its lock.
public class World : MonoBehaviour
{
	public SimWorldDefinition world;
	public int index;
	public GameObject lockObject;
	public float unlockDuration = 0.5f;

	public bool IsLocked { get; private set; }

	public void SetLockedState(bool locked)
	{
		this.IsLocked = locked;
		if (this.lockObject != null)
		{
			this.lockObject.SetActive(locked);
		}
	}

	public IEnumerator AnimateUnlock()
	{
		yield return new WaitForSeconds(this.unlockDuration);
		SetLockedState(false);
	}

	// A tap on the world (NGUI's event camera sends OnClick to the object it hits) selects it.
	public void OnClick()
	{
		OnSelected();
	}

	public void OnSelected()
	{
		if (!this.IsLocked && BlackcombServiceLocator.IsRegistered<HomeScreen>())
		{
			BlackcombServiceLocator.Get<HomeScreen>().GoToWorld(this.world);
		}
	}
}

/*
 * Builds one World child per world definition and tracks which one is current through
 * RotationIndex. Campaign worlds that the quest client reports as not unlocked are locked.
 * LoadWorlds must run before the accessors return anything. It restores the rotation saved in the
 * settings service for this map type, and OnHomeScreenLeft saves it back.
 */
using System.Collections.Generic;
using blackcomb.client.services;
using Lornetro;
using UnityEngine;

// A ring of worlds the home screen turns through; the current world is the one it is turned to.
public class SpaceMap : MonoBehaviour
{
	public SpaceMapType spaceMapType;
	public World worldPrefab;

	private readonly List<World> spaceMapWorlds = new List<World>();

	public List<World> SpaceMapWorlds { get { return this.spaceMapWorlds; } }
	public bool WorldsAreLoaded { get; private set; }
	public int RotationIndex { get; private set; }

	public void LoadWorlds(List<SimWorldDefinition> worldDefs)
	{
		// Worlds from an earlier load are destroyed and dropped, so a reload never duplicates
		// them.
		foreach (World old in this.spaceMapWorlds)
		{
			Destroy(old.gameObject);
		}
		this.spaceMapWorlds.Clear();

		BlackcombQuestClient questClient = BlackcombOnlineManager.Instance.Client.QuestClient;
		for (int i = 0; i < worldDefs.Count; i++)
		{
			// Without a prefab a bare GameObject is made, and a World component is added below.
			GameObject go = this.worldPrefab != null
				? Instantiate(this.worldPrefab.gameObject)
				: new GameObject(worldDefs[i].name);
			go.name = worldDefs[i].name;
			go.transform.parent = this.transform;
			World world = go.GetComponent<World>() ?? go.AddComponent<World>();
			world.world = worldDefs[i];
			world.index = i;
			// Only campaign maps lock worlds; with no quest client every world stays unlocked.
			world.SetLockedState(this.spaceMapType == SpaceMapType.Campaign && questClient != null && !worldDefs[i].IsUnlocked(questClient));
			this.spaceMapWorlds.Add(world);
		}
		this.WorldsAreLoaded = true;
		// RotateToIndex clamps the saved index, so a rotation saved for a longer list still lands
		// on a valid world.
		RotateToIndex(ServiceLocator.Get<SettingsService>().LoadWorldRotation(this.spaceMapType));
	}

	public World GetCurrentWorld()
	{
		// Returns null before any world is loaded; otherwise RotateToIndex has already kept
		// RotationIndex in range.
		return this.spaceMapWorlds.Count == 0 ? null : this.spaceMapWorlds[this.RotationIndex];
	}

	public World GetNextWorld()
	{
		int next = this.RotationIndex + 1;
		// At the last world the current one is returned; with 3 worlds and index 2, next is 3, so
		// world 2 comes back.
		return next < this.spaceMapWorlds.Count ? this.spaceMapWorlds[next] : GetCurrentWorld();
	}

	public void RotateToIndex(int index)
	{
		if (this.spaceMapWorlds.Count == 0)
		{
			this.RotationIndex = 0;
			return;
		}
		// With 4 worlds, 7 clamps to 3 and -1 clamps to 0.
		this.RotationIndex = Mathf.Clamp(index, 0, this.spaceMapWorlds.Count - 1);
		for (int i = 0; i < this.spaceMapWorlds.Count; i++)
		{
			// Every world is kept active, not only the current one.
			this.spaceMapWorlds[i].gameObject.SetActive(true);
		}
	}

	public bool RotateToWorldWithId(int worldId)
	{
		for (int i = 0; i < this.spaceMapWorlds.Count; i++)
		{
			// Worlds without a definition are skipped. The first match wins; false leaves the
			// rotation unchanged.
			if (this.spaceMapWorlds[i].world != null && this.spaceMapWorlds[i].world.id == worldId)
			{
				RotateToIndex(i);
				return true;
			}
		}
		return false;
	}

	public void OnHomeScreenLeft()
	{
		ServiceLocator.Get<SettingsService>().SaveWorldRotation(this.RotationIndex, this.spaceMapType);
	}
}

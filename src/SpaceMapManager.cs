/*
 * Holds the three SpaceMap components, creates any that are missing as child objects, fills them
 * from SpaceMapDataManager and shows one at a time. SpaceMapType records which map is shown, and
 * GetCorrectSpaceMap maps it to the map that receives rotation and current- or next-world calls.
 * This means ShowMap decides where those calls land. The Initialize coroutine must finish first,
 * because the map fields can be null until it assigns them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lornetro;
using UnityEngine;

// The home screen's maps of worlds: the campaign, the Brave New World dungeon and the Time Rift dungeons.
public class SpaceMapManager : MonoBehaviour
{
	public SpaceMap campaignMap;
	public SpaceMap bnwDungeonMap;
	public SpaceMap timeRiftDungeonMap;

	public event Action<SpaceMapType> OnSpaceMapChanged;

	public bool IsInitialized { get; private set; }
	public SpaceMapType SpaceMapType { get; private set; }
	public int RotationIndex { get { return GetCorrectSpaceMap().RotationIndex; } }

	public IEnumerator Initialize(SpaceMapDataManager dataManager)
	{
		this.campaignMap = EnsureMap(this.campaignMap, SpaceMapType.Campaign);
		this.bnwDungeonMap = EnsureMap(this.bnwDungeonMap, SpaceMapType.BNW_Dungeon);
		this.timeRiftDungeonMap = EnsureMap(this.timeRiftDungeonMap, SpaceMapType.TR_Dungeon);

		this.campaignMap.LoadWorlds(dataManager.GetSpaceMap(SpaceMapDataManager.SpaceMapDataType.Campaign).Worlds);
		// Waits one frame after loading the campaign map. IsInitialized turns true only once all
		// three maps are loaded.
		yield return null;
		this.bnwDungeonMap.LoadWorlds(dataManager.GetSpaceMap(SpaceMapDataManager.SpaceMapDataType.BraveNewWorld).Worlds);
		// Unlike the other two maps, the Time Rift map gets only its active or cooldown worlds,
		// not its whole list.
		this.timeRiftDungeonMap.LoadWorlds(dataManager.GetSpaceMap(SpaceMapDataManager.SpaceMapDataType.TimeRift).GetActiveOrCooldownWorlds());
		this.IsInitialized = true;
	}

	private SpaceMap EnsureMap(SpaceMap map, SpaceMapType type)
	{
		if (map == null)
		{
			GameObject go = new GameObject(type.ToString());
			go.transform.parent = this.transform;
			map = go.AddComponent<SpaceMap>();
		}
		// Also sets the type on a map assigned in the inspector, so each field's map reports the
		// type of its slot.
		map.spaceMapType = type;
		return map;
	}

	public void ShowMap(SpaceMapType type)
	{
		this.SpaceMapType = type;
		this.campaignMap.gameObject.SetActive(type == SpaceMapType.Campaign);
		this.bnwDungeonMap.gameObject.SetActive(type == SpaceMapType.BNW_Dungeon);
		this.timeRiftDungeonMap.gameObject.SetActive(type == SpaceMapType.TR_Dungeon);
		if (this.OnSpaceMapChanged != null)
		{
			this.OnSpaceMapChanged(type);
		}
	}

	public SpaceMap GetCorrectSpaceMap()
	{
		switch (this.SpaceMapType)
		{
			case SpaceMapType.BNW_Dungeon:
				return this.bnwDungeonMap;
			case SpaceMapType.TR_Dungeon:
				return this.timeRiftDungeonMap;
			// Campaign and any other value fall back to the campaign map.
			default:
				return this.campaignMap;
		}
	}

	public SimWorldDefinition GetCurrentWorldDef()
	{
		World world = GetCorrectSpaceMap().GetCurrentWorld();
		return world != null ? world.world : null;
	}

	public SimWorldDefinition GetNextWorldDef()
	{
		World world = GetCorrectSpaceMap().GetNextWorld();
		return world != null ? world.world : null;
	}

	public IEnumerator RotateToNextMap()
	{
		SpaceMap map = GetCorrectSpaceMap();
		World next = map.GetNextWorld();
		// When there is no next world, the target is the current rotation index, so the map
		// rotates to where it already is.
		int target = next != null ? next.index : map.RotationIndex;
		yield return null;
		map.RotateToIndex(target);
	}

	public void RotateToIndex(int index)
	{
		GetCorrectSpaceMap().RotateToIndex(index);
	}

	public void RotateToWorldWithId(int worldId)
	{
		GetCorrectSpaceMap().RotateToWorldWithId(worldId);
	}
}

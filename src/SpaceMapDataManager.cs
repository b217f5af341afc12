/*
 * Builds the three world lists on the first read of SpaceMaps, from every World-type tunable
 * object that is a SimWorldDefinition. The lists are kept in SpaceMapDataType order, so
 * GetSpaceMap uses the enum value as the list index, and the active-world queries go to the
 * SpaceMapData it picks. ResetStaticVariables drops the singleton, so the next Instance read loads
 * again.
 */
using System.Collections.Generic;
using System.Linq;
using blackcomb.common.services.quest;
using Lornetro;

// The world lists of the home screen's space maps, read from the world definitions:
// SpaceMaps[0] the Time Rift event worlds, [1] the Brave New World, [2] the story worlds.
public class SpaceMapDataManager
{
	public enum SpaceMapDataType
	{
		TimeRift,
		BraveNewWorld,
		Campaign,
	}

	/// <summary>
	/// Only worlds with this spaceMapId go into the Campaign list.
	/// </summary>
	public const int STORY_SPACEMAP_ID = 1;

	private static SpaceMapDataManager instance;

	public static SpaceMapDataManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new SpaceMapDataManager();
			}
			return instance;
		}
	}

	public static void ResetStaticVariables()
	{
		instance = null;
	}

	private List<SpaceMapData> spaceMaps;

	public List<SpaceMapData> SpaceMaps
	{
		get
		{
			if (this.spaceMaps == null)
			{
				this.spaceMaps = Load();
			}
			return this.spaceMaps;
		}
	}

	public SpaceMapData GetSpaceMap(SpaceMapDataType type)
	{
		return this.SpaceMaps[(int)type];
	}

	public List<SimWorldDefinition> GetActiveWorlds(SpaceMapDataType type)
	{
		return GetSpaceMap(type).GetActiveWorlds();
	}

	public bool IsAnyWorldActive(SpaceMapDataType type)
	{
		return GetActiveWorlds(type).Count > 0;
	}

	private static List<SpaceMapData> Load()
	{
		// ThenBy id settles ties: two worlds both at position 3, with ids 9 and 5, always come out
		// as 5 then 9.
		List<SimWorldDefinition> worlds = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.World).Values
			.OfType<SimWorldDefinition>()
			.OrderBy(w => w.defaultPosition)
			.ThenBy(w => w.id)
			.ToList();

		List<SimWorldDefinition> bnw = worlds.Where(w => w.id == GlobalVars.BNW_WorldId).ToList();
		List<SimWorldDefinition> timeRift = worlds.Where(w => w.id != GlobalVars.BNW_WorldId && w.QuestType == BlackcombQuestType.EventWorld).ToList();
		// The filters can overlap. The BNW world also joins the story list when its spaceMapId is
		// 1 and it is not an event world.
		List<SimWorldDefinition> story = worlds.Where(w => w.spaceMapId == STORY_SPACEMAP_ID && w.QuestType != BlackcombQuestType.EventWorld).ToList();

		return new List<SpaceMapData>
		{
			new SpaceMapData(SpaceMapDataType.TimeRift, timeRift),
			new SpaceMapData(SpaceMapDataType.BraveNewWorld, bnw),
			new SpaceMapData(SpaceMapDataType.Campaign, story),
		};
	}
}

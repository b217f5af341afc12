/*
 * Filters a map's world definitions by the quest client's state. Campaign maps always list every
 * world. Other maps keep only worlds with at least one event whose id matches a quest definition
 * passing a test. Both list methods return new lists, so callers can change them without touching
 * Worlds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using blackcomb.client.services;
using blackcomb.common.services.quest;
using Lornetro;

// The worlds of one space map, and which of them an event schedule opens now.
public class SpaceMapData
{
	public SpaceMapDataManager.SpaceMapDataType Type { get; private set; }
	public List<SimWorldDefinition> Worlds { get; private set; }

	public SpaceMapData(SpaceMapDataManager.SpaceMapDataType type, List<SimWorldDefinition> worlds)
	{
		this.Type = type;
		this.Worlds = worlds;
	}

	public List<SimWorldDefinition> GetActiveWorlds()
	{
		if (this.Type == SpaceMapDataManager.SpaceMapDataType.Campaign)
		{
			return new List<SimWorldDefinition>(this.Worlds);
		}
		// With no quest client AnyQuest returns false, so a non-campaign map yields an empty list.
		return this.Worlds.Where(w => AnyQuest(w, (client, quest) => client.IsQuestActive(quest))).ToList();
	}

	public List<SimWorldDefinition> GetActiveOrCooldownWorlds()
	{
		if (this.Type == SpaceMapDataManager.SpaceMapDataType.Campaign)
		{
			return new List<SimWorldDefinition>(this.Worlds);
		}
		// A quest counts as cooling down when its cooldown is anything but TimeSpan.MaxValue.
		return this.Worlds.Where(w => AnyQuest(w, (client, quest) =>
			client.IsQuestActive(quest) || client.GetCooldownTimeForQuest(quest) != TimeSpan.MaxValue)).ToList();
	}

	private static bool AnyQuest(SimWorldDefinition world, Func<BlackcombQuestClient, IBlackcombQuestDef, bool> test)
	{
		BlackcombQuestClient client = BlackcombOnlineManager.Instance.Client.QuestClient;
		if (client == null)
		{
			return false;
		}
		// A set of the world's event ids lets each quest definition be matched by id in one
		// lookup.
		HashSet<int> eventIds = new HashSet<int>(world.Events.Select(e => e.id));
		return client.questDefs.Any(q => eventIds.Contains(q.Id) && test(client, q));
	}
}

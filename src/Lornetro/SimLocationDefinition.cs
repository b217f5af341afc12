/*
 * Describes one place on a world map. Its quest list is rebuilt on every read by scanning all
 * location events for ones whose locationId matches this id and resolving each event's quest.
 * World, Difficulty and DropInfo look up stored ids in the DataManager tables. The clear and
 * complete checks, and NextEvent, all work from that same rebuilt list.
 */
using System;
using System.Collections.Generic;
using common.x.tinyjson;

namespace Lornetro
{
	/// <summary>
	/// A place on a world map at one difficulty: its locator on the map, the quests (events) played
	/// there, and whether the player has cleared or completed them.
	/// </summary>
	[Serializable]
	public class SimLocationDefinition : SimUnlockableType
	{
		public int worldId;
		public int worldDifficultyId;
		public int locator;
		public int nextLocator;
		public string completionInfo;
		public string dropInfo;

		public SimLocationDefinition() : base(SimDataTypes.Location)
		{
		}

		// The quests of this location, in the order of their location events.
		[Exclude]
		public List<SimTunableObject> Events
		{
			get
			{
				List<SimTunableObject> events = new List<SimTunableObject>();
				// Every read rescans all location events and nothing is cached, so EventIds,
				// IsCleared, IsComplete and NextEvent each pay for a full scan.
				foreach (KeyValuePair<int, SimTunableObject> kvp in DataManager.GetAllTunableObjectsOfType(SimDataTypes.LocationEvent))
				{
					SimLocationEventDefinition locationEvent = kvp.Value as SimLocationEventDefinition;
					// An event whose questId finds no quest in its table (StoryQuest or Quest) is
					// skipped, so the list can be shorter than the events placed here.
					if (locationEvent != null && locationEvent.locationId == id)
					{
						SimTunableObject quest = locationEvent.Quest;
						if (quest != null)
						{
							events.Add(quest);
						}
					}
				}
				return events;
			}
		}

		[Exclude]
		public SimWorldDefinition World
		{
			get
			{
				SimTunableObject world = null;
				// A missing id leaves world null, and the as cast also gives null for an object of
				// another class.
				DataManager.GetAllTunableObjectsOfType(SimDataTypes.World).TryGetValue(worldId, out world);
				return world as SimWorldDefinition;
			}
		}

		[Exclude]
		public SimWorldDifficultyDefinition Difficulty
		{
			get
			{
				SimTunableObject difficulty = null;
				DataManager.GetAllTunableObjectsOfType(SimDataTypes.WorldDifficulty).TryGetValue(worldDifficultyId, out difficulty);
				return difficulty as SimWorldDifficultyDefinition;
			}
		}

		[Exclude]
		public string DifficultyName
		{
			get
			{
				SimWorldDifficultyDefinition difficulty = Difficulty;
				// Gives an empty name when worldDifficultyId finds no difficulty.
				return difficulty != null ? difficulty.difficulty : string.Empty;
			}
		}

		[Exclude]
		public SimDropInfoDefinition DropInfo
		{
			get
			{
				SimDropInfoDefinition result = null;
				// A null or empty dropInfo skips the index and returns null.
				if (!string.IsNullOrEmpty(dropInfo))
				{
					DataManager.DropInfoIndex.TryGetValue(dropInfo, out result);
				}
				return result;
			}
		}

		private int[] EventIds()
		{
			List<SimTunableObject> events = Events;
			int[] ids = new int[events.Count];
			for (int i = 0; i < events.Count; i++)
			{
				ids[i] = events[i].id;
			}
			return ids;
		}

		public bool IsCleared(IBlackcombQuest ibq)
		{
			int[] ids = EventIds();
			// A location with no quests gives false without asking ibq.
			return ids.Length > 0 && ibq.IsCleared(ids);
		}

		public bool IsComplete(IBlackcombQuest ibq)
		{
			int[] ids = EventIds();
			return ids.Length > 0 && ibq.IsComplete(ids);
		}

		// The event played after the given one at this location; null after the last.
		public SimEventBaseDefinition NextEvent(SimEventBaseDefinition current)
		{
			List<SimTunableObject> events = Events;
			// An id not in the list also yields null. For example, with event ids 4, 7, 9 and
			// current 7, the loop returns the event with id 9.
			for (int i = 0; i < events.Count - 1; i++)
			{
				if (events[i].id == current.id)
				{
					return events[i + 1] as SimEventBaseDefinition;
				}
			}
			return null;
		}
	}
}

using System;
using common.x.tinyjson;

namespace Lornetro
{
	// Places a quest (or story) at a location of the map, in the order the location plays them.
	[Serializable]
	public class SimLocationEventDefinition : SimTunableObject
	{
		public int locationId;
		public int questId;
		public bool isStoryEvent;

		public SimLocationEventDefinition() : base(SimDataTypes.LocationEvent)
		{
		}

		// The difficulty of the location this event is at.
		[Exclude]
		public SimWorldDifficultyDefinition Difficulty
		{
			get
			{
				SimTunableObject location = null;
				DataManager.GetAllTunableObjectsOfType(SimDataTypes.Location).TryGetValue(locationId, out location);
				SimLocationDefinition locationDefinition = location as SimLocationDefinition;
				return locationDefinition != null ? locationDefinition.Difficulty : null;
			}
		}

		[Exclude]
		public SimTunableObject Quest
		{
			get
			{
				SimTunableObject quest = null;
				DataManager.GetAllTunableObjectsOfType(isStoryEvent ? SimDataTypes.StoryQuest : SimDataTypes.Quest).TryGetValue(questId, out quest);
				return quest;
			}
		}
	}
}

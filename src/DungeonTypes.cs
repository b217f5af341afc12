using blackcomb.common.services.quest;

// Enum: DungeonTypes
//
// Quest event types the quest list treats as dungeons.
//
public enum DungeonTypes
{
	KeyDungeon = (int)BlackcombQuestDefEventType.EVENT,
}

// Class: ServerStorage
//
// Prefixes of the RagTag collection ids of the quest list elements (the quest or story id follows).
//
public static class ServerStorage
{
	public const string TAGS_QUEST_COLLECTION = "QuestCollection_";
	public const string TAGS_STORY_COLLECTION = "StoryCollection_";
}

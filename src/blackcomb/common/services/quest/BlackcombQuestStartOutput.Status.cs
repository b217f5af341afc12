/*
 * Status codes a quest start answer can report: success, or why it failed.
 */
namespace blackcomb.common.services.quest
{
	public partial class BlackcombQuestStartOutput
	{
		public enum QuestStartStatus
		{
			SUCCESS,
			FAILED_UNKNOWN_QUEST_TYPE,
			FAILED_PENDING_UNLOCK,
			FAILED_LOCKED_COOLDOWN_ACTIVE,
			FAILED_SCHEDULE_INVALID_WINDOW,
		}
	}
}

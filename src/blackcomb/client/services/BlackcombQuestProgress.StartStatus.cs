/*
 * The quest start status from the server; only this class sets it.
 */
using blackcomb.common.services.quest;

namespace blackcomb.client.services
{
	public partial class BlackcombQuestProgress
	{
		public BlackcombQuestStartOutput.QuestStartStatus StartStatus { get; private set; }
	}
}

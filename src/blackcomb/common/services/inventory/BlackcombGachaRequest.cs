/*
 * Authenticated POST sending the opened gacha tickets, with the tutorial state in the same body.
 */
using blackcomb.common.services.tutorial;
using online.common;

namespace blackcomb.common.services.inventory
{
	[RhAuthenticated]
	[RhRoute("/blackcombGacha", "POST")]
	public class BlackcombGachaRequest
	{
		public GachaTicketDTO[] tickets { get; set; }

		public BlackcombTutorialDTO tutorialDTO { get; set; }
	}
}

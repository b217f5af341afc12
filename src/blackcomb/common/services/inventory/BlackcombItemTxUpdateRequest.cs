/*
 * Authenticated POST carrying a list of item transaction commands to apply, with the tutorial
 * state in the same body.
 */
using System.Collections.Generic;
using blackcomb.common.services.tutorial;
using online.common;
using online.common.services.itemtx;
using online.common.services.itemtx.client;

namespace blackcomb.common.services.inventory
{
	[RhAuthenticated]
	[RhRoute("/blackcombItemTxUpdate", "POST")]
	public class BlackcombItemTxUpdateRequest
	{
		public List<ItemTxCommandDTO> Commands { get; set; }

		public BlackcombTutorialDTO tutorialDTO { get; set; }
	}
}

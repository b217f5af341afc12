/*
 * Starts the item transaction system by sending a string-to-string txHash dictionary.
 */
using System.Collections.Generic;

namespace online.common.services.itemtx
{
	[RhRoute("/itemtx/start", "POST")]
	[RhAuthenticated]
	public class StartItemTxSystemRequest
	{
		public Dictionary<string, string> txHash { get; set; }
	}
}

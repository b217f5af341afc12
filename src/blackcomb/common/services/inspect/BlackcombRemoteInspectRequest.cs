/*
 * Authenticated POST asking for another user's items by user id.
 */
using online.common;

namespace blackcomb.common.services.inspect
{
	[RhAuthenticated]
	[RhRoute("/blackcombRemoteInspect", "POST")]
	public class BlackcombRemoteInspectRequest
	{
		public long remoteUserId { get; set; }
	}
}

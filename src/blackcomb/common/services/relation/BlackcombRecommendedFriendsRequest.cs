/*
 * Empty body of an authenticated POST to the recommended friends route.
 */
using online.common;

namespace blackcomb.common.services.relation
{
	[RhAuthenticated]
	[RhRoute("/blackcombRecommendedFriends", "POST")]
	public class BlackcombRecommendedFriendsRequest
	{
	}
}

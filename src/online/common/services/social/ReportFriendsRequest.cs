/*
 * Authenticated POST to /social/reportFriends that lists friends as external identity lookups.
 */
namespace online.common.services.social
{
	[RhRoute("/social/reportFriends", "POST")]
	[RhAuthenticated]
	public class ReportFriendsRequest
	{
		public ExternalIdentityLookup[] friends;
	}
}

/*
 * Posts the player's outside-provider friends to the server and returns the request, typed to a
 * user-info-by-identity response. No success handler is attached.
 */
using online.client.bootstrap;
using online.common.services.social;

namespace online.client.services.social
{
	public class SocialClient : AbstractServiceClient, ISocialClient
	{
		public SocialClient(RequestFactory requestFactory)
			: base(requestFactory)
		{
		}

		public IServiceRequest<UserInfoByExternalIdentityResponse> ReportFriends(ExternalIdentityLookup[] friends)
		{
			return CreatePostServiceRequest<ReportFriendsRequest, UserInfoByExternalIdentityResponse>()
				.WithPostBody(new ReportFriendsRequest { friends = friends });
		}
	}
}

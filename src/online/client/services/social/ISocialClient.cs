/*
 * Declares one request that reports friends' external identity lookups and returns user info
 * matched to them.
 */
using online.client.bootstrap;
using online.common.services.social;

namespace online.client.services.social
{
    public interface ISocialClient
    {
        IServiceRequest<UserInfoByExternalIdentityResponse> ReportFriends(ExternalIdentityLookup[] friends);
    }
}

/*
 * Sends the client type, client version and user id; unlike the gifting requests, it carries no
 * RhAuthenticated mark.
 */
namespace online.common.services.healthcheck
{
	[RhRoute("/healthcheck", "POST")]
	public class HealthCheckRequest
	{
		public string clientType;
		public string clientVersion;
		public string userId;
	}
}

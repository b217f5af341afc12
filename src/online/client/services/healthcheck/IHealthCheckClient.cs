/*
 * Declares a health-check client. CheckServerHealth sends the client type, version and user id,
 * and HealthCheck and InitComplete expose the state that follows.
 */
using online.client.bootstrap;
using online.common;
using online.common.services.healthcheck;

namespace online.client.services.healthcheck
{
    public interface IHealthCheckClient
    {
        HealthCheckResponse HealthCheck { get; }

        /// <summary>Whether the server has answered the health check.</summary>
        bool InitComplete { get; }

        IServiceRequest<HealthCheckResponse> CheckServerHealth(ClientType clientType, string clientVersion, string userId);
    }
}

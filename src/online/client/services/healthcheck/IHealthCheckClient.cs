using online.client.bootstrap;
using online.common;
using online.common.services.healthcheck;

namespace online.client.services.healthcheck
{
    public interface IHealthCheckClient
    {
        /// <summary>
        /// Read-only property; this interface declares no method that runs a check.
        /// </summary>
        HealthCheckResponse HealthCheck { get; }

        IServiceRequest<HealthCheckResponse> CheckServerHealth(ClientType clientType, string clientVersion, string userId);
    }
}

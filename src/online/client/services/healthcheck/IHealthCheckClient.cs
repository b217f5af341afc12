using online.common.services.healthcheck;

namespace online.client.services.healthcheck
{
    public interface IHealthCheckClient
    {
        /// <summary>
        /// Read-only property; this interface declares no method that runs a check.
        /// </summary>
        HealthCheckResponse HealthCheck { get; }
    }
}

/*
 * Exposes server time as a nullable projected value and a non-null UTC now.
 */
using System;

namespace online.client.services.healthcheck
{
    public interface IServerDateTimeProvider
    {
        DateTime? ProjectedServerTime { get; }

        DateTime UtcServerNow { get; }
    }
}

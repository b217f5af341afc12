using System;

namespace online.client.dateTimeProvider
{
    /// <summary>
    /// Provides "now" to the client.
    /// </summary>
    public interface IDateTimeProvider
    {
        /// <summary>
        /// Should be used when data turns into local displayable values such as expiration of short term offer and refresh dates.
        /// </summary>
        DateTime LocalNow();

        /// <summary>
        /// Should be used when comparing dates to each other, used for determining expiration, server to server communication,
        /// and server side processing or huge distributed magnitudes of users.  Also avoids confusion when debugging issues.
        /// </summary>
        DateTime UtcNow();
    }
}

/*
 * Exposes the endpoint, query and headers, and the response as both raw bytes and a string, with a
 * nullable HTTP status.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace online.client.bootstrap
{
    /// <summary>
    ///     Read-only information about a request and its response.
    /// </summary>
    public interface IRequestInfo
    {
        string EndpointUrl { get; }

        string QueryString { get; }

        NameValueCollection Headers { get; }

        byte[] ServerResponseBytes { get; }

        string ServerResponse { get; }

        /// <summary>
        /// Nullable, so callers must handle a missing status.
        /// </summary>
        int? HttpStatusCode { get; }

        Dictionary<string, string> ResponseHeaders { get; }
    }
}

/*
 * Keeps the state that every service request shares and reads back from responses: base URL,
 * identity and default headers, HTTP provider, logger and the Authenticator. Requests take their
 * IDs from NextRequestId, build their headers from its properties, and pass each response's
 * headers to OnResponseHeaders, which updates the session token, expiry and server version. When a
 * request's own failure handlers do not claim a failure, HandleFailure runs the global ones added
 * with AddFailureHandler.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using online.common;

namespace online.client.bootstrap
{
	/// <summary>
	/// Holds what every service request shares: the server URL, the client's identity headers,
	/// the session, the HTTP provider and logger, and the global failure handlers.
	/// </summary>
	public class RequestFactory
	{
		/// <summary>
		/// Global failure handlers; each returns true when it dealt with the failure.
		/// </summary>
		private readonly List<Func<IRequestInfo, int, string, bool>> failureHandlers = new List<Func<IRequestInfo, int, string, bool>>();
		private long lastRequestId;

		public RequestFactory(string deviceId, ClientType clientType, string clientVersion, string baseUrl,
		                      IHttpProvider httpProvider, IServiceLogger logger, UseHttps useHttps,
		                      Authenticator authenticator, IDictionary<string, string> defaultHeaders)
		{
			DeviceId = deviceId;
			ClientType = clientType;
			ClientVersion = clientVersion;
			HttpProvider = httpProvider;
			Logger = logger;
			// The URL is normalised only here: trailing slashes dropped and the scheme forced by
			// useHttps; assigning BaseUrl later skips this.
			BaseUrl = ApplyHttps(baseUrl, useHttps);
			this.authenticator = authenticator ?? new Authenticator();
			// Copied, so later changes to the caller's dictionary do not reach requests.
			DefaultHeaders = defaultHeaders != null ? new Dictionary<string, string>(defaultHeaders) : new Dictionary<string, string>();
		}

		public readonly Authenticator authenticator;

		public string DeviceId { get; private set; }

		public ClientType ClientType { get; private set; }

		public string ClientVersion { get; private set; }

		public string BaseUrl { get; set; }

		public IHttpProvider HttpProvider { get; private set; }

		public IServiceLogger Logger { get; private set; }

		public Dictionary<string, string> DefaultHeaders { get; private set; }

		/// <summary>
		/// The last X-Server-Version the server sent.
		/// </summary>
		public string ServerVersion { get; private set; }

		/// <summary>
		/// Called when the server's version changes between two responses.
		/// </summary>
		public Action OnServerVersionChange { get; set; }

		public void AddFailureHandler(Func<IRequestInfo, int, string, bool> handler)
		{
			failureHandlers.Add(handler);
		}

		public long NextRequestId()
		{
			// Atomic, so requests created on different threads get distinct IDs; the first one is
			// 1.
			return Interlocked.Increment(ref lastRequestId);
		}

		/// <summary>
		/// Runs the global failure handlers; true when one of them handled the failure.
		/// </summary>
		public bool HandleFailure(IRequestInfo failedRequest, int reason, string description)
		{
			bool handled = false;
			// Iterates a snapshot, so a handler that adds another handler does not break the loop;
			// |= calls every handler even after one has returned true.
			foreach (Func<IRequestInfo, int, string, bool> handler in failureHandlers.ToArray())
			{
				handled |= handler(failedRequest, reason, description);
			}
			return handled;
		}

		/// <summary>
		/// Reads the session and version headers of a response.
		/// </summary>
		public void OnResponseHeaders(Dictionary<string, string> responseHeaders)
		{
			if (responseHeaders == null)
			{
				return;
			}
			string token;
			// An empty or missing token leaves the stored session alone, and the expiry is only
			// read when a token came with it.
			if (TryGetHeader(responseHeaders, Headers.XSessionToken, out token) && !string.IsNullOrEmpty(token))
			{
				authenticator.sessionToken = token;
				string expiry;
				long expiryMs;
				if (TryGetHeader(responseHeaders, Headers.XSessionExpiry, out expiry) && long.TryParse(expiry, out expiryMs))
				{
					// The expiry header is milliseconds since the Unix epoch in UTC, e.g. 60000
					// becomes one minute past it; an unparsable value keeps the previous expiry.
					authenticator.sessionExpiry = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(expiryMs);
				}
			}
			string serverVersion;
			if (TryGetHeader(responseHeaders, Headers.XServerVersion, out serverVersion) && !string.IsNullOrEmpty(serverVersion))
			{
				string previous = ServerVersion;
				ServerVersion = serverVersion;
				// The first version seen is only stored; the callback fires when a later response
				// reports a different one, e.g. "a" then "b".
				if (previous != null && previous != serverVersion && OnServerVersionChange != null)
				{
					OnServerVersionChange();
				}
			}
		}

		public static bool TryGetHeader(IDictionary<string, string> headers, string name, out string value)
		{
			// Linear, case-insensitive scan, so lookups match however the provider cased the
			// names; the first match wins.
			foreach (KeyValuePair<string, string> header in headers)
			{
				if (string.Equals(header.Key, name, StringComparison.OrdinalIgnoreCase))
				{
					value = header.Value;
					return true;
				}
			}
			value = null;
			return false;
		}

		private static string ApplyHttps(string url, UseHttps useHttps)
		{
			if (url == null)
			{
				return null;
			}
			// Removes trailing slashes so BuildUrl can join the path with a single slash.
			url = url.TrimEnd('/');
			if (useHttps == UseHttps.Always && url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
			{
				return "https://" + url.Substring("http://".Length);
			}
			if (useHttps == UseHttps.Never && url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				return "http://" + url.Substring("https://".Length);
			}
			return url;
		}
	}
}

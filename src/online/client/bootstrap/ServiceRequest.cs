/*
 * Builds, sends and completes one HTTP call to a route taken from TReq's RhRoute attribute. The
 * With* methods fill tokens, headers, query and body; Execute builds the URL and sends through the
 * factory's IHttpProvider, whose callbacks lead to OnHttpCallSuccess or OnHttpCallFailure, and
 * both go through Arrive. Arrive records the outcome, and Complete decodes the body and runs the
 * success handlers, or runs the failure handlers and then the factory's global ones. A lock on
 * gate moves state from Created to Sent to Arrived to Done, so a request is sent at most once and
 * its handlers run at most once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Text;
using common.x.tinyjson;
using online.common;

namespace online.client.bootstrap
{
	/// <summary>
	/// A call of one service route: built with the With* methods, sent by Execute through the
	/// factory's IHttpProvider, and a coroutine (IEnumerator) that runs until the response has
	/// arrived and its handlers have run on the polling thread.
	/// </summary>
	public abstract class ServiceRequest<TReq, TResp> : IServiceRequest<TResp>, IRequest, IRequestHandle<TResp>, IRequestInfo
	{
		private enum State
		{
			Created,
			Sent,
			Arrived,
			Done
		}

		/// <summary>
		/// Read once per closed generic type: the route and whether TReq carries RhAuthenticated
		/// decide URL, method and the session check for every request of that type.
		/// </summary>
		private static readonly RhRoute route = typeof(TReq).GetCustomAttribute<RhRoute>(true);
		private static readonly bool authenticated = typeof(TReq).IsDefined(typeof(RhAuthenticated), true);

		protected readonly RequestFactory requestFactory;
		private readonly IServiceLogger logger;
		private readonly string method;
		private readonly List<Action<TResp>> successHandlers = new List<Action<TResp>>();
		private readonly List<Func<TResp, Exception, bool>> exceptionHandlers = new List<Func<TResp, Exception, bool>>();
		private readonly List<Func<IRequestInfo, int, string, bool>> failureHandlers = new List<Func<IRequestInfo, int, string, bool>>();
		/// <summary>
		/// Guards the state transitions in Execute, Arrive and Complete so each of them happens
		/// only once.
		/// </summary>
		private readonly object gate = new object();

		private State state = State.Created;
		private object postBody;
		private string queryString;
		private bool succeeded;
		private int failureReason;
		private string failureDescription;

		protected ServiceRequest(RequestFactory requestFactory, IServiceLogger logger, string method)
		{
			this.requestFactory = requestFactory;
			this.logger = logger ?? (requestFactory != null ? requestFactory.Logger : null) ?? NullServiceLogger.Instance;
			// The route's method wins over the subclass's and is uppercased, so a
			// GetServiceRequest for a route marked POST still posts.
			this.method = route != null && !string.IsNullOrEmpty(route.Method) ? route.Method.ToUpperInvariant() : method;
			UriTokens = new Dictionary<string, object>();
			Headers = new Dictionary<string, string>();
			ResponseHeaders = new Dictionary<string, string>();
			// Requests without a factory, such as client-side mocks, all get ID 0.
			ID = requestFactory != null ? requestFactory.NextRequestId() : 0;
		}

		public Dictionary<string, object> UriTokens { get; private set; }

		public Dictionary<string, string> Headers { get; private set; }

		public long ID { get; private set; }

		public TResp Response { get; private set; }

		public ApplicationCode ApplicationCode { get; private set; }

		public string Description
		{
			// Before the URL is built, falls back to the route path or, without a route, to the
			// TReq type name.
			get { return method + " " + (EndpointUrl ?? (route != null ? route.Path : typeof(TReq).Name)); }
		}

		public IRequestInfo RequestInfo
		{
			get { return this; }
		}

		IDictionary<string, string> IRequestHandle.ResponseHeaders
		{
			get { return ResponseHeaders; }
		}

		public IRequestHandle<TResp> Handle
		{
			get { return this; }
		}

		#region IRequestInfo

		public string EndpointUrl { get; private set; }

		public string QueryString
		{
			get { return queryString; }
		}

		NameValueCollection IRequestInfo.Headers
		{
			get
			{
				// Builds a fresh copy on each read, so changes to the returned collection do not
				// reach the request.
				NameValueCollection headers = new NameValueCollection();
				foreach (KeyValuePair<string, string> header in Headers)
				{
					headers[header.Key] = header.Value;
				}
				return headers;
			}
		}

		public byte[] ServerResponseBytes { get; private set; }

		public string ServerResponse
		{
			get { return ServerResponseBytes == null ? null : Encoding.UTF8.GetString(ServerResponseBytes); }
		}

		public int? HttpStatusCode { get; private set; }

		public Dictionary<string, string> ResponseHeaders { get; private set; }

		#endregion

		#region IServiceRequest<TResp>

		public IServiceRequest<TResp> WithSuccessHandler(Action<TResp> handler)
		{
			if (handler != null)
			{
				successHandlers.Add(handler);
			}
			return this;
		}

		/// <summary>
		/// The exception handler is added even when the success handler is null, and it covers
		/// throws from every success handler of this request.
		/// </summary>
		public IServiceRequest<TResp> WithSuccessHandler(Action<TResp> handler, Func<TResp, Exception, bool> exceptionHandler)
		{
			if (exceptionHandler != null)
			{
				exceptionHandlers.Add(exceptionHandler);
			}
			return WithSuccessHandler(handler);
		}

		public IServiceRequest<TResp> WithFailureHandler(Func<IRequestInfo, int, string, bool> handler)
		{
			if (handler != null)
			{
				failureHandlers.Add(handler);
			}
			return this;
		}

		public IServiceRequest<TResp> WithUriToken(string token, object value)
		{
			// Setting the same token twice keeps the last value.
			UriTokens[token] = value;
			return this;
		}

		public IServiceRequest<TResp> WithQueryString(string queryString)
		{
			this.queryString = queryString;
			return this;
		}

		public IServiceRequest<TResp> WithHeader(string name, string value)
		{
			Headers[name] = value;
			return this;
		}

		public IServiceRequest<TResp> WithPostBody(object o)
		{
			postBody = o;
			return this;
		}

		/// <summary>
		/// Only the first Execute sends; later calls just return the same handle.
		/// </summary>
		public IRequestHandle<TResp> Execute(float timeout = 120f)
		{
			((IRequest)this).Execute(timeout);
			return this;
		}

		#endregion

		#region IRequest

		public virtual bool PreExecuteCheck()
		{
			if (requestFactory == null || requestFactory.HttpProvider == null)
			{
				return false;
			}
			// Routes marked RhAuthenticated also need a session token.
			return !authenticated || requestFactory.authenticator.IsAuthenticated;
		}

		void IRequest.Execute(float timeout)
		{
			lock (gate)
			{
				// Marking the request Sent under the lock stops a second Execute or a MoveNext
				// from sending it again.
				if (state != State.Created)
				{
					return;
				}
				state = State.Sent;
			}
			// In the base check, a factory with a provider fails only when the route needs a
			// session that is not yet set; the request then stays Sent until SessionSet fires.
			if (!PreExecuteCheck() && requestFactory != null && requestFactory.HttpProvider != null)
			{
				// An authenticated route called while the login is in flight is sent once the session is set.
				Action sendWithSession = null;
				sendWithSession = () =>
				{
					// Unsubscribes first, so a later login does not send this request a second
					// time.
					requestFactory.authenticator.SessionSet -= sendWithSession;
					EndpointUrl = BuildUrl();
					Send(timeout);
				};
				requestFactory.authenticator.SessionSet += sendWithSession;
				return;
			}
			// Reached without a factory or provider: the failure is reported at once, on the
			// calling thread, as HttpClientPreconditionFailed.
			if (!PreExecuteCheck())
			{
				EndpointUrl = BuildUrl();
				Arrive(false, null, (int)ApplicationCode.HttpClientPreconditionFailed, "Request not sent: no HTTP provider", null);
				return;
			}
			EndpointUrl = BuildUrl();
			Send(timeout);
		}

		/// <summary>
		/// Hands the request to the factory's IHttpProvider.
		/// </summary>
		protected virtual void Send(float timeout)
		{
			NameValueCollection headers = BuildHeaders();
			// A leading ? on the query string is trimmed so the URL gets exactly one.
			string url = string.IsNullOrEmpty(queryString) ? EndpointUrl : EndpointUrl + "?" + queryString.TrimStart('?');
			logger.Debug("Sending " + method + " " + url);
			IHttpProvider http = requestFactory.HttpProvider;
			// Only Post receives the timeout, while GET and DELETE use the provider's own; any
			// method other than GET or DELETE is sent through Post.
			switch (method)
			{
			case "GET":
				http.Get(url, headers, "application/json", OnHttpCallSuccess, OnHttpCallFailure);
				break;
			case "DELETE":
				http.Delete(url, headers, "application/json", OnHttpCallSuccess, OnHttpCallFailure);
				break;
			default:
				// A null body sends an empty JSON object, a string body is sent as is, and
				// anything else is serialised with its public properties and no type hints.
				string body = postBody == null ? "{}" : postBody as string ?? JSON.Dump(postBody, EncodeOptions.NoTypeHints | EncodeOptions.IncludePublicProperties);
				http.Post(url, headers, "application/json", body, OnHttpCallSuccess, OnHttpCallFailure, timeout);
				break;
			}
		}

		public void OnHttpCallFailure(Dictionary<string, string> responseHeaders, int reasonCode, string serverResponseBody = null)
		{
			// A positive code is the HTTP status; 0 means no response arrived, so the status stays
			// null and the reason becomes HttpClientError. E.g. 503 gives status 503 and reason
			// 503 unless the headers say otherwise.
			int? status = reasonCode > 0 ? reasonCode : (int?)null;
			int reason = reasonCode > 0 ? reasonCode : (int)ApplicationCode.HttpClientError;
			string description = serverResponseBody;
			if (responseHeaders != null)
			{
				string value;
				int code;
				// The error reason header overrides the status, read first as a number and
				// otherwise as the name of an ApplicationCode member.
				if (RequestFactory.TryGetHeader(responseHeaders, online.common.Headers.XHttpErrorReason, out value) && int.TryParse(value, out code))
				{
					reason = code;
				}
				else if (value != null && Enum.IsDefined(typeof(ApplicationCode), value))
				{
					reason = (int)Enum.Parse(typeof(ApplicationCode), value);
				}
				// A non-empty error description header replaces the body as the description.
				if (RequestFactory.TryGetHeader(responseHeaders, online.common.Headers.XHttpErrorDescription, out value) && !string.IsNullOrEmpty(value))
				{
					description = value;
				}
			}
			byte[] bytes = serverResponseBody == null ? null : Encoding.UTF8.GetBytes(serverResponseBody);
			Arrive(false, responseHeaders, reason, description, bytes, status);
		}

		#endregion

		protected void OnHttpCallSuccess(Dictionary<string, string> responseHeaders, byte[] body)
		{
			Arrive(true, responseHeaders, (int)ApplicationCode.HttpOk, null, body, 200);
		}

		protected void Arrive(bool success, Dictionary<string, string> responseHeaders, int reason, string description, byte[] body, int? status = null)
		{
			lock (gate)
			{
				// The first outcome wins; a callback that comes after the request has arrived is
				// ignored.
				if (state == State.Arrived || state == State.Done)
				{
					return;
				}
				ResponseHeaders = responseHeaders ?? new Dictionary<string, string>();
				ServerResponseBytes = body;
				HttpStatusCode = status;
				succeeded = success;
				failureReason = reason;
				failureDescription = description;
				ApplicationCode = (ApplicationCode)reason;
				state = State.Arrived;
			}
			// Handlers run on the thread that delivered the outcome, which for UnityHttpProvider
			// is the one calling DispatchCompleted.
			Complete();
		}

		/// <summary>
		/// Runs the handlers of an arrived response, once, on the calling thread.
		/// </summary>
		private void Complete()
		{
			lock (gate)
			{
				// Does nothing unless an outcome has arrived and its handlers have not yet run, so
				// MoveNext and Arrive cannot both run them.
				if (state != State.Arrived)
				{
					return;
				}
				state = State.Done;
			}
			if (requestFactory != null)
			{
				// Response headers are applied first, so a new session token or server version is
				// in place before any handler starts a follow-up request.
				requestFactory.OnResponseHeaders(ResponseHeaders);
			}
			if (succeeded)
			{
				TResp response;
				try
				{
					response = DecodeResponse(ServerResponseBytes);
				}
				catch (Exception e)
				{
					logger.Error("Could not decode the response of " + Description + ": " + e.Message);
					succeeded = false;
					// A body that cannot be decoded turns the success into a failure with
					// HttpClientDecodeError, so failure handlers run and success handlers do not.
					Fail((int)ApplicationCode.HttpClientDecodeError, e.Message);
					return;
				}
				Response = response;
				logger.Debug("Received " + Description);
				// Each success handler runs even if an earlier one throws.
				foreach (Action<TResp> handler in successHandlers)
				{
					try
					{
						handler(response);
					}
					catch (Exception e)
					{
						// A throw is logged when there are no exception handlers or any of them
						// returns true; every exception handler is called.
						bool unhandled = exceptionHandlers.Count == 0;
						foreach (Func<TResp, Exception, bool> exceptionHandler in exceptionHandlers)
						{
							unhandled |= exceptionHandler(response, e);
						}
						if (unhandled)
						{
							logger.Error("Success handler of " + Description + " failed: " + e);
						}
					}
				}
			}
			else
			{
				Fail(failureReason, failureDescription);
			}
		}

		private void Fail(int reason, string description)
		{
			ApplicationCode = (ApplicationCode)reason;
			logger.Warn("Failed " + Description + " (" + (ApplicationCode)reason + ", HTTP " + HttpStatusCode + "): " + description);
			bool handled = false;
			// The request's own handlers run first; one that throws is logged and counts as not
			// handled.
			foreach (Func<IRequestInfo, int, string, bool> handler in failureHandlers)
			{
				try
				{
					handled |= handler(this, reason, description);
				}
				catch (Exception e)
				{
					logger.Error("Failure handler of " + Description + " failed: " + e);
				}
			}
			// The factory's global handlers are consulted only when no own handler returned true.
			if (!handled && requestFactory != null)
			{
				requestFactory.HandleFailure(this, reason, description);
			}
		}

		protected virtual TResp DecodeResponse(byte[] body)
		{
			if (typeof(TResp) == typeof(byte[]))
			{
				// Raw byte responses get the body, or an empty array when there is none.
				return (TResp)(object)(body ?? new byte[0]);
			}
			string text = body == null ? string.Empty : Encoding.UTF8.GetString(body);
			if (typeof(TResp) == typeof(string))
			{
				return (TResp)(object)text;
			}
			if (string.IsNullOrWhiteSpace(text))
			{
				// A blank body yields null for object and otherwise a new instance made through a
				// parameterless constructor, which may be non-public; e.g. an empty reply to the
				// offer pack update decodes to an OfferPackUpdateResponse whose UpdatedData is
				// null.
				return typeof(TResp) == typeof(object) ? default(TResp) : (TResp)Activator.CreateInstance(typeof(TResp), true);
			}
			// Any other body is parsed as JSON and mapped onto TResp.
			return JSON.DecodeType<TResp>(JSON.Load(text));
		}

		private string BuildUrl()
		{
			string path = route != null ? route.Path : "/" + typeof(TReq).Name;
			foreach (KeyValuePair<string, object> token in UriTokens)
			{
				// Values are formatted with the invariant culture, so 1.5 becomes "1.5" under any
				// locale; null becomes empty.
				string value = token.Value == null ? string.Empty : Convert.ToString(token.Value, System.Globalization.CultureInfo.InvariantCulture);
				bool external = route != null && route.IsExternalCall;
				// Each {name} in the path is replaced; internal routes escape the value, e.g. "a
				// b" becomes "a%20b", while external ones insert it raw.
				path = path.Replace("{" + token.Key + "}", external ? value : Uri.EscapeDataString(value));
			}
			if (route != null && route.IsExternalCall)
			{
				// An external route's path is already the full URL, so the base URL is not added.
				return path;
			}
			string baseUrl = requestFactory != null ? requestFactory.BaseUrl : null;
			// Joined with exactly one slash whether or not the path starts with one.
			return (baseUrl ?? string.Empty).TrimEnd('/') + (path.StartsWith("/") ? path : "/" + path);
		}

		private NameValueCollection BuildHeaders()
		{
			NameValueCollection headers = new NameValueCollection();
			bool external = route != null && route.IsExternalCall;
			// External routes get only the per-request headers: no defaults, identity headers or
			// session token.
			if (!external)
			{
				foreach (KeyValuePair<string, string> header in requestFactory.DefaultHeaders)
				{
					headers[header.Key] = header.Value;
				}
				// Identity headers are set after the defaults and override any default with the
				// same name.
				headers[online.common.Headers.XClientType] = requestFactory.ClientType.ToString();
				if (requestFactory.ClientVersion != null)
				{
					headers[online.common.Headers.XClientVersion] = requestFactory.ClientVersion;
				}
				if (requestFactory.DeviceId != null)
				{
					headers[online.common.Headers.XHttpDeviceUniqueIdentifier] = requestFactory.DeviceId;
				}
				// Echoes back the last server version the factory saw.
				if (requestFactory.ServerVersion != null)
				{
					headers[online.common.Headers.XServerVersion] = requestFactory.ServerVersion;
				}
				if (requestFactory.authenticator.IsAuthenticated)
				{
					headers[online.common.Headers.XSessionToken] = requestFactory.authenticator.sessionToken;
				}
			}
			// Per-request headers come last and override everything above them.
			foreach (KeyValuePair<string, string> header in Headers)
			{
				headers[header.Key] = header.Value;
			}
			return headers;
		}

		#region IEnumerator

		public object Current
		{
			// Yielding null makes a Unity coroutine resume on the next frame.
			get { return null; }
		}

		/// <summary>
		/// True while the response is awaited; runs its handlers once it has arrived.
		/// </summary>
		public bool MoveNext()
		{
			// Starts the request on the first poll if Execute was not called.
			if (state == State.Created)
			{
				Execute();
			}
			// Runs the callbacks of every finished call, not only this one's, so polling alone can
			// deliver this request's outcome.
			UnityHttpProvider.DispatchCompleted();
			if (state == State.Arrived)
			{
				Complete();
			}
			// Keeps the coroutine running until the handlers have run; a request waiting for a
			// session keeps it running too.
			return state != State.Done;
		}

		public void Reset()
		{
		}

		#endregion
	}
}

/*
 * Wraps a typed service request so callers can build and send it without seeing the response type.
 * Each builder call is forwarded to the inner request and returns the wrapper for chaining, and
 * success handlers take no argument because the decoded response is dropped.
 */
using System;
using System.Collections.Generic;

namespace online.client.bootstrap
{
	/// <summary>
	/// The untyped IServiceRequest of a call whose response body is of no interest.
	/// </summary>
	public class ServiceRequestWithoutResponse<TResp> : IServiceRequest
	{
		private readonly IServiceRequest<TResp> request;

		public ServiceRequestWithoutResponse(IServiceRequest<TResp> request)
		{
			this.request = request;
		}

		public IServiceRequest WithSuccessHandler(Action handler)
		{
			// The response is discarded; the handler only learns that the call succeeded.
			request.WithSuccessHandler(resp => handler());
			return this;
		}

		public IServiceRequest WithSuccessHandler(Action handler, Func<object, Exception, bool> exceptionhandler)
		{
			// The exception handler receives the response typed as object, and its return value
			// passes straight through to the inner request's handling.
			request.WithSuccessHandler(resp => handler(), (resp, e) => exceptionhandler(resp, e));
			return this;
		}

		public IServiceRequest WithFailureHandler(Func<IRequestInfo, int, string, bool> handler)
		{
			request.WithFailureHandler(handler);
			return this;
		}

		public IServiceRequest WithUriToken(string token, object value)
		{
			request.WithUriToken(token, value);
			return this;
		}

		public IServiceRequest WithQueryString(string queryString)
		{
			request.WithQueryString(queryString);
			return this;
		}

		public IServiceRequest WithHeader(string name, string value)
		{
			request.WithHeader(name, value);
			return this;
		}

		public IServiceRequest WithPostBody(object o)
		{
			request.WithPostBody(o);
			return this;
		}

		/// <summary>
		/// Returns the inner request's dictionary itself, so edits made here change the tokens it
		/// sends.
		/// </summary>
		public Dictionary<string, object> UriTokens
		{
			get { return request.UriTokens; }
		}

		public Dictionary<string, string> Headers
		{
			get { return request.Headers; }
		}

		public IRequestHandle Handle
		{
			get { return request.Handle; }
		}

		public IRequestHandle Execute(float timeout = 120.0f)
		{
			return request.Execute(timeout);
		}
	}
}

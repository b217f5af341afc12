using System;
using System.Collections.Generic;

namespace online.client.bootstrap
{
	/// <summary>
	/// A concrete implementation will wrap The web service
	/// interface, providing its implementation of the request
	/// and handling the response in a more intrinsic matter.
	/// This interface, like others in Common.Services things,
	/// is aimed to make it simple to build and send service requests
	/// without artificing the complexity that the engine demands.
	/// </summary>
	public interface IServiceRequest
	{
		/// <summary>
		/// Invoked when the request is successful with the contractually agreed upon response type.
		/// </summary>
		IServiceRequest WithSuccessHandler (Action handler);

		/// <summary>
		/// Also registers a callback should the caller's success handler fail due to an exception.
		/// The problem callers run into is that, in certain instances when an event triggers an exception
		/// the process stops without providing any output.  This allows service clients to implement
		/// their own trace logic without affecting inbound code.  This is particularly useful to ensure
		/// that auto recovery code does not alter the code path of a call in a way that could corrupt
		/// "OnSuccess" logic blocks we cannot control.
		/// </summary>
		IServiceRequest WithSuccessHandler (Action handler, Func<Object, Exception, bool> exceptionhandler);

		/// <summary>
		/// Invoked when the call fails.
		/// </summary>
		IServiceRequest WithFailureHandler (Func<IRequestInfo, int, string, bool> handler);

		/// <summary>
		/// Adds the specified token with the corresponding value to the URL.
		/// E.g. using the URL /v3/resource/{id}
		/// with out withUriToken (param, value)
		/// will be replaced by setting
		/// withUriToken("id", 300)
		/// /v3/resource/300.
		/// </summary>
		/// <returns>the Request</returns>
		/// <param name="token">Token.</param>
		/// <param name="value">Value.</param>
		IServiceRequest WithUriToken (String token, object value);

		/// <summary>
		/// Returns IServiceRequest like the other With methods, so calls chain before Execute. The
		/// string goes into the URL's query part, separate from the path tokens set through
		/// WithUriToken.
		/// </summary>
		IServiceRequest WithQueryString (String queryString);

		/// <summary>
		/// Adds the header to the request.
		/// </summary>
		/// <returns>the ServiceRequest</returns>
		/// <param name="name">Name.</param>
		/// <param name="value">Value.</param>
		IServiceRequest WithHeader (String name, String value);

		/// <summary>
		/// The body is typed as object, so nothing at compile time ties it to the endpoint;
		/// conversion into the request body is up to the implementation. It returns the request for
		/// chaining like the other With methods.
		/// </summary>
		IServiceRequest WithPostBody (object o);

		/// <summary>
		/// A shortcut for accessing UriTokens in the underlying IRequest.
		/// </summary>
		Dictionary<String, object> UriTokens { get; }

		/// <summary>
		/// A shortcut for accessing Headers in the underlying IRequest.
		/// </summary>
		Dictionary<String, String> Headers { get; }

		/// <summary>
		/// Types may implement handling of the handle such that the execution call may be processed asynchronously by merely invoking the assumption of the request.
		/// </summary>
		IRequestHandle Handle { get; }

		/// <summary>
		/// Construct the request and invoke its execution
		/// </summary>
		IRequestHandle Execute (float timeout = 120.0f);
	}
}

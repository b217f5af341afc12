using System;
using System.Collections.Generic;

namespace online.client.bootstrap {
  /// <summary>
  /// A concrete implementation will wrap The web service
  /// interface, providing its implementation of the request
  /// and handling the response in a more intrinsic matter.
  /// This interface, like others in Common.Services things,
  /// is aimed to make it simple to build and send service requests
  /// without artificing the complexity that the engine demands.
  /// </summary>
  public interface IServiceRequest<TResp> {
    /// <summary>
    /// Implemented in order to provide type safety for the invoking client.
    /// Allows adding a handler which is invoked when the service call returns
    /// successfully with the output of the response as its only argument.
    /// </summary>
    IServiceRequest<TResp> WithSuccessHandler (Action<TResp> handler);

    /// <summary>
    /// Also registers a callback should the caller's success handler fail due to an exception.
    /// The problem callers run into is that, in certain instances when an event triggers an exception
    /// the process stops without providing any output.  This allows service clients to implement
    /// their own trace logic without affecting inbound code.  This is particularly useful to ensure
    /// that auto recovery code does not alter the code path of a call in a way that could corrupt
    /// "OnSuccess" logic blocks we cannot control.
    /// </summary>
    /// <param name="exceptionHandler">Exception handler that returns true if the exception is unexpected and unhandled. </param>
    IServiceRequest<TResp> WithSuccessHandler (Action<TResp> handler, Func<TResp, Exception, bool> exceptionHandler);

    /// <summary>
    /// Invoked when the call fails.
    /// </summary>
    IServiceRequest<TResp> WithFailureHandler (Func<IRequestInfo, int, string, bool> handler);

    /// <summary>
    /// Adds the specified token with the corresponding value to the URL.
    /// E.g. using the URL /v3/resource/{id} 
    /// without withUriToken (param, value) will be replaced by setting withUriToken("id", 300)
    /// /v3/resource/300.
    /// </summary>
    /// <returns>the Request</returns>
    /// <param name="token">Token.</param>
    /// <param name="value">Value.</param>
    IServiceRequest<TResp> WithUriToken (String token, object value);

    /// <summary>
    /// Chains like the other With methods and keeps the TResp type, so Handle and Execute still
    /// yield typed handles. The string forms the URL query part, separate from the path tokens set
    /// through WithUriToken.
    /// </summary>
    IServiceRequest<TResp> WithQueryString (String queryString);

    /// <summary>
    /// Adds the header to the request.
    /// </summary>
    /// <returns>the ServiceRequest.</returns>
    /// <param name="name">Name.</param>
    /// <param name="value">Value.</param>
    IServiceRequest<TResp> WithHeader (String name, String value);

    /// <summary>
    /// Typed as object, so the body is not checked against TResp or the endpoint at compile time;
    /// turning it into the request body is up to the implementation. Returns the same typed request
    /// for chaining, like the other With methods.
    /// </summary>
    IServiceRequest<TResp> WithPostBody (object o);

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
    IRequestHandle<TResp> Handle { get; }

    /// <summary>
    /// Construct the request and invoke its execution
    /// </summary>
    IRequestHandle<TResp> Execute (float timeout = 120f);
  }
}

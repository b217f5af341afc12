using System.Collections;
using System.Collections.Generic;
using online.common;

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
	public interface IRequestHandle : IEnumerator
	{
		/// <summary>
		/// Headers of the response.
		/// </summary>
		IDictionary<string, string> ResponseHeaders { get; }

		/// <summary>
		/// Get readonly access to the request properties.
		/// </summary>
		IRequestInfo RequestInfo { get; }

		/// <summary>
		/// A description of the request.
		/// </summary>
		string Description { get; }

		/// <summary>
		/// The HTTP status, or the application code of a failure.
		/// </summary>
		ApplicationCode ApplicationCode { get; }
	}
}

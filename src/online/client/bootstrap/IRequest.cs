using System.Collections.Generic;

namespace online.client.bootstrap
{
	/// <summary>
	/// Concrete service requests implement this interface to separate 
	/// the interface presented to clients of the service from the implementation details.
	/// </summary>
	public interface IRequest
	{
		/// <summary>
		/// Returns true if the request should proceed, false if there 
		/// is some precondition that has not been met (example: a session token) 
		/// </summary>
		/// <returns>true, if request should proceed, false otherwise</returns>
		bool PreExecuteCheck();

		/// <summary>
		/// Invokes the service, converting the IServiceRequest into the proper calls.
		/// </summary>
		void Execute(float timeout = 120.0f);

		/// <summary>
		/// Invoked when the call fails.
		/// </summary>
		void OnHttpCallFailure(Dictionary<string, string> responseHeaders, 
		                       int reasonCode, string serverResponseBody = null);

		/// <summary>
		/// Read-only ID; the interface offers no setter, so it is assigned by the implementation.
		/// </summary>
		long ID {get;}
	}
}

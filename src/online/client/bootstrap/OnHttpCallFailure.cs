using System.Collections.Generic;

namespace online.client.bootstrap
{
	/// <summary>
	/// statusCode is the HTTP status, or 0 when no response arrived.
	/// </summary>
	public delegate void OnHttpCallFailure(Dictionary<string, string> responseHeaders, int statusCode, string body);
}

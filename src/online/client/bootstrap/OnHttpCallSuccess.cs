/*
 * Callback a provider gives the response headers and raw body of a successful call.
 */
using System.Collections.Generic;

namespace online.client.bootstrap
{
	public delegate void OnHttpCallSuccess(Dictionary<string, string> responseHeaders, byte[] body);
}

namespace online.common
{
	/// <summary>
	/// Result codes of service calls: the client's own, and the HTTP statuses under their own numbers (the
	/// X-Http-Error-Reason header, a number or a name, overrides the status).
	/// </summary>
	public enum ApplicationCode
	{
		None,
		HttpClientError,
		HttpClientUnknownError,
		HttpClientPreconditionFailed,
		HttpClientDecodeError,
		HttpOk = 200,
		HttpServerServiceUnavailable = 503
	}
}

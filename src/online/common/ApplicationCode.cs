namespace online.common
{
	/// <summary>
	/// Result codes of service calls: the HTTP statuses under their own numbers, and the client's
	/// and the server's application codes beside them (sent in the X-Http-Error-Reason header).
	/// </summary>
	public enum ApplicationCode
	{
		None = 0,
		HttpClientError = 1,
		HttpClientUnknownError = 2,
		HttpClientTimeout = 3,
		HttpClientPreconditionFailed = 4,
		HttpClientDecodeError = 5,
		HttpOk = 200,
		HttpNotModified = 304,
		HttpBadRequest = 400,
		HttpUnauthorized = 401,
		HttpForbidden = 403,
		HttpNotFound = 404,
		HttpConflict = 409,
		HttpExpectationFailed = 417,
		HttpServerError = 500,
		HttpServerServiceUnavailable = 503,
		PhotonOperationOK = 1000,
		PhotonOperationFailed = 1001,
		SessionExpired = 2000,
		SessionInvalid = 2001,
		UserNotFound = 2002,
		InvalidCredentials = 2003,
		ExternalIdentityAlreadyLinked = 2004
	}
}

namespace online.client.bootstrap
{
	public static class AuthenticationClient
	{
		// Prefix of the server URLs in ServerSelector: none for plain HTTP servers.
		public const string FakeJSON = "";
	}
}

namespace online.common.services.deeplink
{
	/// <summary>
	/// The actions a deeplink click runs on the server, the keys of ClickResponse.effectPayloadJsonsByAction.
	/// </summary>
	public static class ServerAction
	{
		public const string KEYS = "KEYS";
	}
}

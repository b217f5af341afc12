namespace online.common.services.iap
{
	/// <summary>
	/// Field names and the separator of a signed watch-ad payload.
	/// </summary>
	public static class JSON
	{
		public const string TYPE = "type";
		public const string PAYLOAD = "payload";
		public const string NONCE = "nonce";
		public const string TOKEN = ".";
	}
}

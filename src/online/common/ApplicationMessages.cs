namespace online.common
{
	/// <summary>
	/// Texts of the client's own messages (for logs and debug reasons), by message number.
	/// </summary>
	public static class ApplicationMessages
	{
		public static class Error
		{
			public static class LocalMessages
			{
				public const string MSG_10038 = "Purchase failed with an unexpected result.";
				public const string MSG_10086 = "Purchase failed: not enough currency.";
				public const string MSG_011099 = "Purchase request failed, application code ";
				public const string MSG_013125 = "Purchase could not be sent: the server is unreachable.";
				public const string MSG_013168 = "Purchase succeeded.";
				public const string MSG_013436 = "Purchase failed, the server answered with application code ";
			}
		}
	}
}

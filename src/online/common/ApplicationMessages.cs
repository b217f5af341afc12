namespace online.common
{
	/// <summary>
	/// The client's own messages (for logs and debug reasons), by message number: hidden texts, each carries its key.
	/// </summary>
	public static class ApplicationMessages
	{
		public static class Error
		{
			public static class LocalMessages
			{
				public const string MSG_10038 = "MSG_10038";
				public const string MSG_10086 = "MSG_10086";
				public const string MSG_011099 = "MSG_011099";
				public const string MSG_013125 = "MSG_013125";
				public const string MSG_013168 = "MSG_013168";
				public const string MSG_013436 = "MSG_013436";
			}
		}
	}
}

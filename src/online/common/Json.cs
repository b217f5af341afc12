using common.x.tinyjson;

namespace online.common
{
	/// <summary>
	/// Plain JSON text of a value (no type hints), for signing and logging.
	/// </summary>
	public static class Json
	{
		public static string ToJson(object value)
		{
			return JSON.Dump(value, EncodeOptions.NoTypeHints | EncodeOptions.IncludePublicProperties);
		}
	}
}

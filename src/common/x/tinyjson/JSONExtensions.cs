namespace common.x.tinyjson
{
	public static class JSONExtensions
	{
		public static string JSONDumpString(this object data)
		{
			return JSON.Dump(data, EncodeOptions.NoTypeHints);
		}
	}
}

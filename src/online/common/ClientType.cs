namespace online.common
{
	/// <summary>
	/// The kind of client build, sent in the X-Client-Type header and used as the key of store URLs.
	/// </summary>
	public enum ClientType
	{
		Unknown = 0,
		Editor,
		Android,
		iOS,
		Amazon,
		Windows
	}
}

namespace online.client.services.cms.imagelib
{
	/// <summary>
	/// Where the picture of an image cache entry came from.
	/// </summary>
	public enum ImageSource
	{
		PLACEHOLDER,
		FILECACHE,
		URL
	}
}

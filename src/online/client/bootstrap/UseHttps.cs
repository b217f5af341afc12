namespace online.client.bootstrap
{
	/// <summary>
	/// Whether calls go over https: always, never, or as the server URL says.
	/// </summary>
	public enum UseHttps
	{
		Url,
		Always,
		Never
	}
}

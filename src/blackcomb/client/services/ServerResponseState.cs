namespace blackcomb.client.services
{
	/// <summary>
	/// Where a client's last match call stands; Pending (0) while the answer is awaited.
	/// </summary>
	public enum ServerResponseState
	{
		Pending,
		Success,
		Failure,
	}
}

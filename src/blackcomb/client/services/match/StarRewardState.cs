namespace blackcomb.client.services.match
{
	/// <summary>
	/// A quest star after a match: not earned, earned before, or earned in this match.
	/// </summary>
	public enum StarRewardState
	{
		Locked,
		PreviouslyUnlocked,
		NewlyUnlocked,
	}
}

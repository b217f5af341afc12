/// <summary>
/// Event reward kinds; NEW_PLAYER is the only one and has value zero.
/// </summary>
public enum EventRewardType
{
	NEW_PLAYER,
}

public partial class EventRewardButton
{
	/// <summary>
	/// Which reward this button stands for; it defaults to NEW_PLAYER, value zero.
	/// </summary>
	public EventRewardType type;
}

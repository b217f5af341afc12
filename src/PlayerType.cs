/// <summary>
/// Whose inventory or profile a screen shows.
/// </summary>
public enum PlayerType
{
	LocalPlayer,
	RemotePlayer,
	LOCAL = LocalPlayer,
}

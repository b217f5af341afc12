/// <summary>
/// The team places a rented trooper can fill, in party order (the keys of the match client's trooper rentals).
/// </summary>
public static class TrooperSlotIds
{
	public const long EDDIE1 = 0;
	public const long EDDIE2 = 1;
	public const long EDDIE3 = 2;
	public const long ALLY1 = 3;
	public const long ALLY2 = 4;
	public const long ALLY3 = 5;
}

// Class: StageTrackingMessage
//
// The stages a battle is started from: the transition scene of a gameplay load, and the
// gameplay mode of a dungeon battle (a campaign battle is "cmpgn").
//
public static class StageTrackingMessage
{
	public const string GAMEPLAY_STAGE = "Gameplay";
	public const string WAR_STAGE = "war";
}

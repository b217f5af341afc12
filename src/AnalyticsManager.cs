// Class: AnalyticsManager
//
// The names of the retention events the game tracks.
//
public static class AnalyticsManager
{
    public const string GAME_START = "GameStart";
}

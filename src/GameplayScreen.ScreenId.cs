public partial class GameplayScreen
{
  /// <summary>
  /// Matches the GameplayScreen entry of the GameScreen enum, which names screen objects.
  /// </summary>
  public const string SCREEN_ID = "GameplayScreen";
}

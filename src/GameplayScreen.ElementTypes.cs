public partial class GameplayScreen
{
  /// <summary>
  /// Parts of the gameplay screen's HUD, from all of it down to single buttons and bars.
  /// </summary>
  public enum GameplayScreenElementTypes
  {
    AllHUD,
    MenuButton,
    AutoPlayButton,
    Speed2xButton,
    EnergyBarPlayer,
    EnergyBarEnemy,
    SpecialBarPlayer,
    SpecialBarEnemy,
  }
}

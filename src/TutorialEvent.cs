/// <summary>
/// The steps of the world map tutorial.
/// </summary>
public enum TutorialEvent
{
    None,
    WorldMapGoFight
}

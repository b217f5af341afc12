public partial class MapController
{
    public MapDifficultyType difficultyState;

    // The difficulties of a world map.
    public enum MapDifficultyType
    {
        Easy,
        Medium,
        Hard,
    }
}

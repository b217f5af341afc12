public partial class MapController
{
    // The difficulties of a world map.
    public enum MapDifficultyType
    {
        Easy,
        Medium,
        Hard,
    }
}

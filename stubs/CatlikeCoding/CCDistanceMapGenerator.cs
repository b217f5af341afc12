// Stand-in for Catlike Coding's CCDistanceMapGenerator (editor distance-map tool).
public static class CCDistanceMapGenerator
{
    public enum RGBMode
    {
        Normal
    }
}

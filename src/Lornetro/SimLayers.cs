namespace Lornetro
{
    /// <summary>
    /// The Unity layers of the game's objects.
    /// </summary>
    public static class SimLayers
    {
        public const string Visual = "Visual";
    }
}

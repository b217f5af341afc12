namespace Lornetro
{
    /// <summary>
    /// Keys of a user's meta data.
    /// </summary>
    public static class SimMeta
    {
        // The representative character's summary, which the profile decorator shows.
        public const string ProfileDecoratorHash = "010001";
    }
}

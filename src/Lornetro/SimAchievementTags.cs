namespace Lornetro
{
    /// <summary>
    /// Item def tag names the notifications go by.
    /// </summary>
    public static class SimAchievementTags
    {
        public const string TagAll = "All";
    }
}

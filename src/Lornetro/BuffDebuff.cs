namespace Lornetro
{
    public static class BuffDebuff
    {
        // A buff that finishes the agent when it ends.
        public const string FINISHED = "Finished";
    }
}

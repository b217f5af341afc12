namespace GARLETOR.SkyNet
{
    /// <summary>
    /// What a peer reported for one tick: the hash of its simulation state (0: not known) and, locally, the state itself.
    /// </summary>
    public class FrameSync
    {
        public static readonly FrameSync Empty = new FrameSync(0, null);

        public FrameSync(ulong hash, string state)
        {
            this.hash = hash;
            this.state = state;
        }

        public readonly ulong hash;
        public readonly string state;
    }
}

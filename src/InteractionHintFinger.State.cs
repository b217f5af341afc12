public partial class InteractionHintFinger
{
    // Whether the hint finger is pressing down or lifted.
    public enum State
    {
        UP,
        DOWN,
    }
}

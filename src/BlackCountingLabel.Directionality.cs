public partial class BlackCountingLabel
{
    // Which changes of the target count up or down; the others show at once.
    public enum Directionality
    {
        Both,
        Up,
        Down,
    }

    public Directionality direction;
}

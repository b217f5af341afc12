public partial class InteractionHintSystem
{
    // How much of an interaction hint to show.
    public enum ShowType
    {
        None,
        Partial,
        Full,
    }
}

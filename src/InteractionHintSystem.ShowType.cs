public partial class InteractionHintSystem
{
    ShowType currentShowType;

    // How much of an interaction hint to show.
    public enum ShowType
    {
        None,
        Partial,
        Full,
    }
}

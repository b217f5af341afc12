public partial class TestSelectTalismansNode
{
    /// <summary>
    /// The four choices for actionToTake, which defaults to SelectOpenSlot.
    /// </summary>
    public enum TalismanSelectScreenActions
    {
        SelectOpenSlot,
        SelectLockedSlot,
        SelectUnavailableSlot,
        SelectUnequippedTalisman
    }

    public TalismanSelectScreenActions actionToTake = TalismanSelectScreenActions.SelectOpenSlot;
}

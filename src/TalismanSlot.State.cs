using Lornetro;

public partial class TalismanSlot
{
    public enum State
    {
        LOCKED,
        AVAILABLE,
        UNAVAILABLE,
    }

    private State slotState = State.LOCKED;

    // The affinity of talisman this slot takes.
    public SimItemAffinityTypes slotAffinityType;
}

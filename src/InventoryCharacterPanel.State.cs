public partial class InventoryCharacterPanel
{
    // The tab of the character panel being shown.
    public enum State
    {
        NONE,
        STATS,
        SKILLS,
        TALISMAN,
        COSTUMES,
    }

    public State CurrentState { get; private set; }
}

using Lornetro;

public partial class AbilityViewModel
{
    // Whether an ability is used in battle or works by itself.
    public enum Type
    {
        None,
        ACTIVE,
        PASSIVE,
    }

    public Type AbilityType { get; protected set; }

    public SimActionCategory AbilityCategory { get; protected set; }

    // A character's ability: its level, whether it is locked, and the time period it belongs to.
    public int Level { get; protected set; }
    public bool IsLocked { get; protected set; }
    public SimTimePeriods AbilityPeriod { get; protected set; }
}

public partial class SimTeamResourceModifier
{
    public enum TeamResourceTypes
    {
        Energy,
        Special,
    }

    /// <summary>
    /// Selects which team resource, energy or special, this modifier changes.
    /// </summary>
    public TeamResourceTypes modifierType;
}

public partial class TextKickers
{
    public const string STRING_ENCOUNTERED = "kicker.encountered";

    // What a kicker shows, which picks its prefab and where it flies to.
    public enum KickerType
    {
        None,
        Info,
        Custom,
        EnergyPoints,
        SpecialPoints,
    }
}

public partial class TextKickers
{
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

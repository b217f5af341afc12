/// <summary>
/// Names when an effect bundle applies: ability, turn start, turn end.
/// </summary>
public static class SimEffectBundleApplicationTurn
{
    public const string ABILITY = "ABILITY";
    public const string TURN_START = "TURN_START";
    public const string TURN_END = "TURN_END";
}

// What a health change counts as.
public static class StatModifierType
{
    public const string DAMAGE_POINTS = "DamagePoints";
}

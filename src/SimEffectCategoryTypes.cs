using Lornetro;

// The effect categories a transfer moves.
public static class SimEffectCategoryTypes
{
    public const string BuffEffects = SimEffectCategory.BUFF;
    public const string NegativeStatusEffect = SimEffectCategory.DEBUFF;
}

/*
 * Uppercase alias for SimEffectValueType.Amount; both hold the same string.
 */
namespace Lornetro
{
    public static class SimEffectValueTypes
    {
        public const string AMOUNT = SimEffectValueType.Amount;
    }
}

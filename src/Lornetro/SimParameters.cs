/*
 * Effect parameter names; PERCENT takes its value from SimEffectValueType.Percent.
 */
namespace Lornetro
{
    public static class SimParameters
    {
        public const string PERCENT = SimEffectValueType.Percent;
    }
}

/*
 * How one affinity fares against another, from Positive to Weakness. These are the entries of
 * SimBaseStatUtils' affinity matrix.
 */
namespace Lornetro
{
    public enum SimAffinityStrength
    {
        Positive,
        Neutral,
        Negative,
        Weakness,
    }
}

/*
 * The stats a modifier may change; TypesOfModifier reuses the first six.
 */
namespace Lornetro
{
    public enum SimModifierDomain
    {
        HP,
        AP,
        MR,
        SP,
        ATK,
        DEF,
        DAMAGE,
        ACCURACY,
    }
}

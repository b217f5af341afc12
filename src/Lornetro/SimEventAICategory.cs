/*
 * AI categories for events; None is zero, the default value.
 */
namespace Lornetro
{
    public enum SimEventAICategory
    {
        None,
        Damage,
        Heal,
        Buff,
        Debuff,
        Special,
    }
}

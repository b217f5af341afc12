/*
 * Slots for an agent's abilities: a basic and an energy ability for each time period, then special
 * and passive. ABILITY_MAX equals the number of slots, eight.
 */
namespace Lornetro
{
    public enum SimAbilityIndex
    {
        BasicPast,
        BasicPresent,
        BasicFuture,
        EnergyPast,
        EnergyPresent,
        EnergyFuture,
        Special,
        Passive,
        ABILITY_MAX,
    }
}

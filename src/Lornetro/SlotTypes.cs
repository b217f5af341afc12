/*
 * Kinds of slot; SELECT_EDDIE is another name for Eddie's value.
 */
namespace Lornetro
{
    public enum SlotTypes
    {
        Any,
        Eddie,
        Ally,
        Summon,
        SELECT_EDDIE = Eddie,
    }
}

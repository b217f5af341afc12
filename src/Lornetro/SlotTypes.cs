namespace Lornetro
{
    public enum SlotTypes
    {
        Any,
        Eddie,
        Ally,
        Summon,
    }
}

using Lornetro;

public static class TunableConstants
{
    // The debuff that a target's talisman passive immunity keeps off.
    public const string GARLETOR_DEBUFF_TAG_ID = SimBaseStatUtils.CONDITION_STATUS_DEBUFF__CONDITION_STATUS_NULL_PASSIVE;
}

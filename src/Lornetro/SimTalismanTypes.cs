namespace Lornetro
{
    // The talisman families, as written in the talisman data.
    public static class SimTalismanTypes
    {
        public const string Stat = SimBaseStatUtils.TALISMAN_FAMILY_STAT;
        public const string Augment = SimBaseStatUtils.TALISMAN_FAMILY_AUGMENT;
        public const string Passive = SimBaseStatUtils.TALISMAN_FAMILY_PASSIVE;
    }
}

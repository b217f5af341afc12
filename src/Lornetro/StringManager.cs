namespace Lornetro
{
    // Conditions that stop cleanse buffs working.
    public static class StringManager
    {
        public const string STANDBY = "Standby";
        public const string STSEXUAL_ASSAULT = "StatusAssault";
        public const string HasSTATUS_IMMUNE = "StatusImmune";
    }
}

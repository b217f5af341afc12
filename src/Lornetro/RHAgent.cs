/*
 * String names for an upgrade's damage magnitudes (block, recapture, regular) and for the friendly
 * absorb stat effects, both flat and percent. Callers compare against these constants so that they
 * all use one spelling.
 */
namespace Lornetro
{
    // Damage magnitudes and stat effects the armour playback names.
    public static class RHAgent
    {
        public const string UPGRADE_DAMAGE_MAGNITUDE_BLOCK = "Block";
        public const string UPGRADE_DAMAGE_MAGNITUDE_RECAPTURE = "Recapture";
        public const string UPGRADE_DAMAGE_MAGNITUDE_REGULAR = "Regular";
        public const string STAT_EFFECT_FRIENDLY_ABSORB = "FriendlyAbsorb";
        public const string STAT_EFFECT_FRIENDLY_ABSORB_PERCENT = "FriendlyAbsorbPercent";
    }
}

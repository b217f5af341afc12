namespace Lornetro
{
    // Keys the battle uses both as condition names and as texts to localise.
    public static class CommonLanguageKeys
    {
        public const string kFw_blackhole_nothing = "kFw_blackhole_nothing";
        public const string kFw_fake_unknown_hp_change_event_type = "kFw_fake_unknown_hp_change_event_type";
        public const string kFw_marked_for_escape_debuff = "kFw_marked_for_escape_debuff";
        public const string kFw_no_one_can_revive_condition = "kFw_no_one_can_revive_condition";
        public const string kFw_no_revive_battle_condition = "kFw_no_revive_battle_condition";
        public const string kFw_percentage_effect_type = SimEffectValueType.Percent;
    }
}

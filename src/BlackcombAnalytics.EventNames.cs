public partial class BlackcombAnalytics
{
    /// <summary>
    /// The event names handed to TrackEvent. Most carry an "ingame." or "ecosystem." prefix that
    /// groups battle events apart from economy events.
    /// </summary>
    private static class EventNames
    {
        public const string Battle = "ingame.battle";
        public const string QuestStart = "ingame.quest_start";
        public const string QuestEnd = "ingame.quest_end";
        public const string Revive = "ingame.revive";
        public const string MatchTeamCharacter = "ingame.match_team_character";
        public const string TimingEvent = "ingame.timing";

        /// <summary>
        /// The PvP lifecycle: attack start and end, an opponent refresh, and end-of-period rewards.
        /// </summary>
        public const string PvpMatchStart = "ingame.pvp_match_start";
        public const string PvpMatchEnd = "ingame.pvp_match_end";
        public const string PvpOpponentsRefreshed = "ingame.pvp_opponents_refreshed";
        public const string PvpPeriodRewards = "ecosystem.pvp_period_rewards";

        public const string CurrencySpent = "ecosystem.currency_spent";
        public const string ItemSpent = "ecosystem.item_spent";
        /// <summary>
        /// These spending names have no dotted prefix, unlike the two before them.
        /// </summary>
        public const string GoldSpent = "gold_spent";
        public const string PremiumSpent = "premium_spent";
        public const string StaminaSpent = "stamina_spent";
        public const string CoinPacks = "CoinPacks";

        public const string SlotExpanded = "ecosystem.slot_expanded";
        /// <summary>
        /// These two are bare words, not dotted event names like the entry before them.
        /// </summary>
        public const string SlotsCharacters = "characters";
        public const string SlotsTalismans = "talismans";

        public const string EventRewardClaimed = "ecosystem.event_reward_claimed";
        public const string GachaMonsterAcquired = "ecosystem.gacha_monster_acquired";
        public const string DeadByDaylightClicked = "ecosystem.dead_by_daylight_clicked";
    }
}

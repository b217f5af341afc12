public partial class BlackcombAnalytics
{
    /// <summary>
    /// Keys for the parameter dictionaries sent with events. Each has the form
    /// gameData_&lt;field&gt;_ecosSaved.
    /// </summary>
    private static class EventParameters
    {
        /// <summary>
        /// General fields. Matches.cs puts the game mode or quest result under Type and Result.
        /// </summary>
        public const string Category = "gameData_category_ecosSaved";
        public const string Type = "gameData_type_ecosSaved";
        public const string Source = "gameData_source_ecosSaved";
        public const string Result = "gameData_result_ecosSaved";
        public const string Cost = "gameData_cost_ecosSaved";
        public const string Premium = "gameData_premium_ecosSaved";

        /// <summary>
        /// Per-item fields. Each team character event fills these with its definition id, name,
        /// star level and level.
        /// </summary>
        public const string ItemDefId = "gameData_itemDefId_ecosSaved";
        public const string ItemName = "gameData_itemName_ecosSaved";
        public const string Rarity = "gameData_rarity_ecosSaved";
        public const string Level = "gameData_level_ecosSaved";

        /// <summary>
        /// Quest fields, such as the revive count sent with quest end and revive events.
        /// </summary>
        public const string QuestId = "gameData_questId_ecosSaved";
        public const string Revives = "gameData_revives_ecosSaved";
        public const string FirstTimeQuestStart = "gameData_firstTimeQuestStart_ecosSaved";
        public const string QuestsCleared = "gameData_questsCleared_ecosSaved";
        public const string SkullCount = "gameData_skullCount_ecosSaved";
        public const string MonstersObtained = "gameData_monstersObtained_ecosSaved";
        public const string TalismansObtained = "gameData_talismansObtained_ecosSaved";
        public const string HighestSwordObtained = "gameData_highestSwordObtained_ecosSaved";
        public const string HighestCatalystObtained = "gameData_highestCatalystObtained_ecosSaved";
        public const string TotalMoneySpent = "gameData_totalMoneySpent_ecosSaved";

        /// <summary>
        /// PvP standing, sent with the match start, match end, opponent refresh and period reward
        /// events.
        /// </summary>
        public const string Division = "gameData_pvpDivision_ecosSaved";
        public const string VictoryPoints = "gameData_pvpVictoryPoints_ecosSaved";
        public const string StreakCount = "gameData_pvpStreakCount_ecosSaved";

        /// <summary>
        /// Fields describing a monster won from a gacha roll.
        /// </summary>
        public const string GachaMonsterDefId = "gameData_gachaMonsterDefId_ecosSaved";
        public const string GachaMonsterLevel = "gameData_gachaMonsterLevel_ecosSaved";
        public const string GachaMonsterRarity = "gameData_gachaMonsterRarity_ecosSaved";
        public const string GachaMonsterSoulType = "gameData_gachaMonsterSoulType_ecosSaved";
        public const string GachaMonsterName = "gameData_gachaMonsterName_ecosSaved";
        public const string GachaMonsterValue = "gameData_gachaMonsterValue_ecosSaved";
    }
}

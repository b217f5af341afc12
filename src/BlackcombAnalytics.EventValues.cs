public partial class BlackcombAnalytics
{
    /// <summary>
    /// Values for the Result parameter: quests report Won or Lost, and PvP also reports Draw.
    /// Battle is stored as the last played game mode when a PvP match starts.
    /// </summary>
    private static class EventValues
    {
        public const string Battle = "battle";
        public const string Completed = "completed";
        public const string Won = "won";
        public const string Lost = "lost";
        public const string Draw = "draw";
        public const string Spent = "spent";
        public const string SpentItems = "spent_items";
        public const string PlayerSold = "player_sold";
        public const string Store = "store";

        public const string QuestItemsType_Dungeon = "dungeon";
        public const string QuestItemsType_Event = "event";
        public const string QuestItemsType_Secret = "secret";
        public const string QuestItemsType_Other = "other";
    }
}

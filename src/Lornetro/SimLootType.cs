/*
 * Loot kinds with explicit numeric values. DataTypeForLoot gives nine of them their own data type;
 * the rest, NullItem included, map to ResourceType.
 */
namespace Lornetro
{
    public enum SimLootType
    {
        NullItem = 0,
        LootTable = 1,
        Character = 2,
        Talisman = 3,
        Rune = 4,
        Soul = 5,
        Echo = 6,
        Key = 7,
        Fragment = 8,
        Gold = 9,
        XP = 10,
        PlayerXP = 11,
        Premium = 12,
        Stamina = 13,
        Social = 14,
        Loot = 15,
        Modifier = 16,
        AsyncPVPCoin = 17,
        AsyncPVPTicket = 18,
        StoryItemBookOfSouls = 19,
        StoryItemTemporalShardPast = 20,
        StoryItemTemporalShardFuture = 21,
        ProgressionItemSecretLocation = 22,
    }
}

/*
 * Gives the default slot id for each loot type, with several resource types sharing one slot.
 */
namespace blackcomb.common.services.inventory {
    using Lornetro;

    public static class LootHelper {
        public static long? GetDefaultSlotIdFromLootType( SimLootType lootType ) {
            switch ( lootType ) {
                case SimLootType.Character: return 1L;
                case SimLootType.Rune: return 1001L;
                case SimLootType.Soul: return 1002L;
                case SimLootType.Echo: return 1004L;
                case SimLootType.Key: return 1005L;
                case SimLootType.Talisman: return 1003L;
                case SimLootType.Fragment: return 1007L;
                case SimLootType.Gold: 
                case SimLootType.Premium:
                case SimLootType.Stamina: 
                // Gold, Premium, Stamina and AsyncPVPTicket fall through to the same slot id.
                case SimLootType.AsyncPVPTicket: return 2001L;
                // Types not listed return null, so callers must handle the case of no default
                // slot.
                default: return null;
            }
        }
    }
}

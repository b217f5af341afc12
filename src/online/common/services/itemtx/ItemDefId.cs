using blackcomb.common.services.inventory;

namespace online.common.services.itemtx
{
	/// <summary>
	/// The item defs of the currencies and their generators, by the loot they stand for.
	/// </summary>
	public static class ItemDefId
	{
		public const long LootCurrency_Stamina = ItemDefIds.STAMINA;
		public const long Currency_StaminaGenenerater = ItemDefIds.STAMINA_GENERATOR;
		public const long LootCurrency_Gold = ItemDefIds.GOLD;
		public const long LootCurrency_Premium = ItemDefIds.PREMIUM;
		public const long LootCurrency_Social = ItemDefIds.SOCIAL;
		public const long APVP_LootCurrency_Stamina = ItemDefIds.ASYNCPVPTICKET;
		public const long APVP_Currency_StaminaGenenerater = ItemDefIds.ASYNCPVPTICKET_GENERATOR;
		public const long APVP_LootCurrency_Gold = ItemDefIds.ASYNCPVPCOIN;
		public const long LootCurrency_Modifier = 140000000L;
	}
}

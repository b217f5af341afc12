/*
 * Numeric item definition ids grouped by range: the 3000s for currencies and generators, the 4000s
 * for slot expansions and the 6000s for starter packs.
 */
namespace blackcomb.common.services.inventory
{
	public static class ItemDefIds
	{
		public const long STAMINA               = 3000L;
		public const long STAMINA_GENERATOR     = 3001L;

		// The first of the currency ids (stamina, its generator, gold, premium) that a store purchase spends or refills.
		public const long StaminaRefill25       = STAMINA;
		/// <summary>
		/// Alias of STAMINA_GENERATOR (3001), so both names refer to the same item def.
		/// </summary>
		public const long StaminaMax            = STAMINA_GENERATOR;

		public const long GOLD                  = 3002L;

		public const long PREMIUM               = 3003L;

        public const long SOCIAL                = 3004L;

        public const long ASYNCPVPTICKET        = 3005L;
        public const long ASYNCPVPTICKET_GENERATOR = 3006L;

        public const long ASYNCPVPCOIN          = 3007L;

        public const long SLOT_EXPANSION_TALISMAN = 4000L;
		public const long SLOT_EXPANSION_CHARACTERS = 4001L;

        /// <summary>
        /// Far outside the other ranges (150000000 against 3000 to 6001), so range checks written
        /// for the small ids exclude it.
        /// </summary>
        public const long FRAGMENT_GENERIC      = 150000000L;

        public const long STARTER_PACK          = 6000L;
        public const long LEGENDARY_STARTER_PACK = 6001L;
    }
}

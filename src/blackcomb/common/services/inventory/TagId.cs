/*
 * Numeric item tag ids under names; CHARACTER reuses ItemDefTags.CHARACTER so the two always stay
 * equal.
 */
namespace blackcomb.common.services.inventory
{
	public static class TagId
	{
		public const long CHARACTER = ItemDefTags.CHARACTER;
		public const long CHARACTER_SELECTABLE_REWARD = 2;
		public const long TALISMAN = 3;
		public const long RUNE = 4;
		public const long SOUL = 5;
		public const long LOOT_CURRENCY = 7;
		public const long ECHO = 9;
		public const long FRAGMENT = 17;
	}
}

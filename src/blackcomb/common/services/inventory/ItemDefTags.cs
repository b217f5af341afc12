/*
 * Numeric tag ids for classifying item definitions. Values run from 1 to 11 and then 14, 16 and
 * 17, so no constant here takes 12, 13 or 15.
 */
using UnityEngine;

namespace blackcomb.common.services.inventory
{
	/// <summary>
	/// Item tag system.
	/// </summary>
	public static class ItemDefTags
	{
		public const long EDDIE = 1L;
		public const long ALLY = 2L;
		public const long TALISMAN = 3L;
		public const long RUNE = 4L;
		public const long SOUL = 5L;
		public const long COSTUME = 6L;
		public const long CURRENCY = 7L;
		public const long GENERATORS = 8L;
		public const long ECHO = 9L;
		public const long HEARTS = 10L;
		public const long MODIFIERS = 11L;
        public const long CHARACTER = 14L;
        public const long STARTERPACK = 16L;
        public const long FRAGMENT = 17L;

    }
}

/*
 * Holds string keys for sacrifice data: class names chosen by item affinity, star-tier and
 * unclaimed-loot keys for sacrifice tunables, and the field names of a serialized loot output
 * record.
 */
using System.Collections.Generic;
using Lornetro;

namespace blackcomb.common.services.inventory
{
	public static class SacrificeKeys
	{
		public const string WARRIOR = "warrior";
		public const string SENTINEL = "sentinel";
		public const string MAGUS = "magus";
		public const string GUNNER = "gunner";
		public const string ASSASSIN = "assassin";

		public static string GetAffinitySacrificeKey(SimItemAffinityTypes type)
		{
			// Each of the five affinities maps to one class key. Any other value throws
			// KeyNotFoundException.
			switch (type)
			{
				case SimItemAffinityTypes.Present:
					return WARRIOR;
				case SimItemAffinityTypes.Past:
					return SENTINEL;
				case SimItemAffinityTypes.Future:
					return MAGUS;
				case SimItemAffinityTypes.Space:
					return GUNNER;
				case SimItemAffinityTypes.Void:
					return ASSASSIN;
				default:
					throw new KeyNotFoundException(string.Format("SacrificeKeys::GetAbilityMetaKey - Unrecognised SimAbilityIndex encountered: {0}", type.ToString()));
			}
		}

		// keys for sacrifice tunables
		public const string FOUR_STAR = "4";
		public const string FIVE_STAR = "5";
		public const string UNCLAIMED_LOOT = "unclaimedLoot";

		// keys for loot output
		public const string REQ_HASH = "reqHash";
		/// <summary>
		/// DeserializeLootOutput reads LOOT_TYPE, ITEM_DEF, DEF_QTY and ALT_QTY, and requires all
		/// four.
		/// </summary>
		public const string SACR_LOOT = "sacrificeLoot";
		public const string VORTEX_LOOT = "vortexLoot";
		public const string LOOT_TYPE = "lootType";
		public const string ITEM_DEF = "itemDefId";
		public const string DEF_QTY = "defQty";
		public const string ALT_QTY = "altQty";
	}
}

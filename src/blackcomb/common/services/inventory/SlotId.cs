/*
 * Defines numeric inventory slot ids and maps items to their default slot. Single ids cover
 * equipped characters, talisman slots 101–106 and costume slots 201–204, the per-type inventories
 * 1000–1007, and the utility slots in the 2000s. The predicates test membership of the
 * equipped-slot groups, and the two lookups resolve a default slot from an item's id range or from
 * its data type.
 */
using online.common.services.photon;
using System;
using Lornetro;

namespace blackcomb.common.services.inventory
{
	public static class SlotId
	{
		public const long CHARACTERS = 1;
		public const long CHARACTER_TALISMAN_SLOT_1 = 101;
		public const long CHARACTER_TALISMAN_SLOT_2 = 102;
		public const long CHARACTER_TALISMAN_SLOT_3 = 103;
		public const long CHARACTER_TALISMAN_SLOT_4 = 104;
		public const long CHARACTER_TALISMAN_SLOT_5 = 105;
		public const long CHARACTER_TALISMAN_SLOT_6 = 106;

		public const long COSTUME_SLOT_1 = 201;
		public const long COSTUME_SLOT_2 = 202;
		public const long COSTUME_SLOT_3 = 203;
		public const long COSTUME_SLOT_4 = 204;

		/// <summary>
		/// Ordered so that index 0 holds slot 101; the TALISMAN_SLOT_0–5 aliases follow the same
		/// zero-based numbering.
		/// </summary>
		public static readonly long[] CHARACTER_TALISMAN_SLOTS =
		{
			CHARACTER_TALISMAN_SLOT_1, CHARACTER_TALISMAN_SLOT_2, CHARACTER_TALISMAN_SLOT_3, 
			CHARACTER_TALISMAN_SLOT_4, CHARACTER_TALISMAN_SLOT_5, CHARACTER_TALISMAN_SLOT_6
		};

		public static readonly long[] CHARACTER_COSTUME_SLOTS =
		{
			COSTUME_SLOT_1, COSTUME_SLOT_2, COSTUME_SLOT_3, 
			COSTUME_SLOT_4
		};
		
		/// <summary>
		/// The parameter is nullable, and a null slot compares unequal to every constant, so it
		/// returns false.
		/// </summary>
		public static bool IsCharacterTalisman(long? slotId)
		{
			return slotId == CHARACTER_TALISMAN_SLOT_1 ||
				slotId == CHARACTER_TALISMAN_SLOT_2 ||
				slotId == CHARACTER_TALISMAN_SLOT_3 ||
				slotId == CHARACTER_TALISMAN_SLOT_4 ||
				slotId == CHARACTER_TALISMAN_SLOT_5 ||
				slotId == CHARACTER_TALISMAN_SLOT_6;
		}

		public static bool IsCostume(long? slotId)
		{
			return slotId == COSTUME_SLOT_1 ||
				   slotId == COSTUME_SLOT_2 ||
				   slotId == COSTUME_SLOT_3 ||
				   slotId == COSTUME_SLOT_4;
		}
        
		public const long COSTUME_INVENTORY = 1000;
		public const long RUNE_INVENTORY = 1001;
		public const long SOUL_INVENTORY = 1002;
		public const long TALISMAN_INVENTORY = 1003;
		public const long ECHO_INVENTORY = 1004;
		public const long KEY_INVENTORY = 1005;
		public const long MODIFIER_INVENTORY = 1006;
		public const long FRAGMENT_INVENTORY = 1007;


		public const long TEMP_SLOT = 2000;
		public const long RESOURCES = 2001;
		public const long GENERATORS = 2003;
		public const long OVERFLOW = 2002;
		public const long EXPANSION_SLOT = 2004;

		/// <summary>
		/// These aliases share the values of the constants above, so both names match the same
		/// stored slot.
		/// </summary>
		public const long CHARACTER_SLOT = CHARACTERS;
		public const long OVERFLOW_SLOT = OVERFLOW;
		public const long TALISMAN_SLOT_OWNED = TALISMAN_INVENTORY;
		public const long TALISMAN_SLOT_0 = CHARACTER_TALISMAN_SLOT_1;
		public const long TALISMAN_SLOT_1 = CHARACTER_TALISMAN_SLOT_2;
		public const long TALISMAN_SLOT_2 = CHARACTER_TALISMAN_SLOT_3;
		public const long TALISMAN_SLOT_3 = CHARACTER_TALISMAN_SLOT_4;
		public const long TALISMAN_SLOT_4 = CHARACTER_TALISMAN_SLOT_5;
		public const long TALISMAN_SLOT_5 = CHARACTER_TALISMAN_SLOT_6;

		/// <summary>
		/// Each assignment-and-compare returns true once a range matches. An id in no listed range
		/// sets the slot to 0 and returns false. Modifiers have a default slot here but costumes do
		/// not, while GetDefaultSlotForSimDataType covers costumes but not modifiers.
		/// </summary>
		public static bool TryGetDefaultSlot(long itemDefId, out long defaultSlotId)
		{
			if (IsType(itemDefId, SimDataDefinition.characterBaseValue))
			{
				return (defaultSlotId = CHARACTERS) == CHARACTERS;
			}

			if (IsType(itemDefId, SimDataDefinition.talismanBaseValue))
			{
				return (defaultSlotId = TALISMAN_INVENTORY) == TALISMAN_INVENTORY;
			}

			if (IsType(itemDefId, SimDataDefinition.echeosBaseValue))
			{
				return (defaultSlotId = ECHO_INVENTORY) == ECHO_INVENTORY;
			}

			if (IsType(itemDefId, SimDataDefinition.runesBaseValue))
			{
				return (defaultSlotId = RUNE_INVENTORY) == RUNE_INVENTORY;
			}

			if (IsType(itemDefId, SimDataDefinition.soulsBaseValue))
			{
				return (defaultSlotId = SOUL_INVENTORY) == SOUL_INVENTORY;
			}

			if (IsType(itemDefId, SimDataDefinition.keysBaseValue))
			{
				return (defaultSlotId = KEY_INVENTORY) == KEY_INVENTORY;
			}

			if (IsType(itemDefId, SimDataDefinition.modifierBaseValue))
			{
				return (defaultSlotId = MODIFIER_INVENTORY) == MODIFIER_INVENTORY;
			}

			if (IsType(itemDefId, SimDataDefinition.fragmentBaseValue))
			{
				return (defaultSlotId = FRAGMENT_INVENTORY) == FRAGMENT_INVENTORY;
			}

			return (defaultSlotId = 0) > 0;
		}

		static bool IsType(long itemDefId, long lowerBound)
		{
			// The range is half-open. For example, with base B, B + idSpan − 1 matches but B +
			// idSpan does not.
			return itemDefId >= lowerBound && itemDefId < lowerBound + SimDataDefinition.idSpan;
		}


		/// <summary>
		/// Resolves by data type instead of id range. Modifiers and any other unlisted type throw.
		/// </summary>
		public static long GetDefaultSlotForSimDataType(SimDataTypes dataType)
		{
			switch (dataType)
			{
				case SimDataTypes.Characters: return SlotId.CHARACTERS;
				case SimDataTypes.Runes: return SlotId.RUNE_INVENTORY;
				case SimDataTypes.Souls: return SlotId.SOUL_INVENTORY;
				case SimDataTypes.Talisman: return SlotId.TALISMAN_INVENTORY;
				case SimDataTypes.Echoes: return SlotId.ECHO_INVENTORY;
				case SimDataTypes.Keys: return SlotId.KEY_INVENTORY;
				case SimDataTypes.Costumes: return SlotId.COSTUME_INVENTORY;
                case SimDataTypes.Fragments: return SlotId.FRAGMENT_INVENTORY;
				default: throw new Exception("Item SimDataType not recognised.");
			}
		}
	}
}

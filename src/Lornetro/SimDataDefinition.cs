/*
 * Splits the integer id space into blocks of ten million, one per data category. It maps a data
 * type or event type to the start of its block and tests whether an id lies inside that block. The
 * object overloads read the data type and id from a SimTunableObject and pass them to the numeric
 * versions.
 */
using UnityEngine;

namespace Lornetro {
public class SimDataDefinition {
	/// <summary>
	/// Width of every block; each base below is a multiple of it, so the blocks do not overlap, and
	/// the highest block, 150,000,000 to 159,999,999, stays within int range.
	/// </summary>
	public const int idSpan = 10000000;
	public const int actionBaseValue = 10000000;
	public const int effectBaseValue = 20000000;
	public const int characterBaseValue = 30000000;
	public const int runesBaseValue = 40000000;
	public const int soulsBaseValue = 50000000;
	public const int talismanBaseValue = 60000000;
	public const int talismanRecipeBaseValue = 70000000;
	public const int characterRecipeBaseValue = 80000000;
	public const int questBaseValue = 90000000;
	public const int battleBaseValue = 100000000;
	public const int echeosBaseValue = 110000000;
	public const int keysBaseValue = 120000000;
	public const int costumesBaseValue = 130000000;
	public const int modifierBaseValue = 140000000;
	public const int fragmentBaseValue = 150000000;

	public static int GetDataBaseValue(SimTunableObject sto) {
		return GetDataBaseValue(sto.dataType);
	}

	public static int GetDataBaseValue(SimDataTypes dt) {
		// Any data type without a case leaves -1, which IsCorrectType then treats as a block
		// running from -1 to 9,999,998.
		int baseValue = -1;
		switch(dt) {
			case SimDataTypes.Characters:
				baseValue = characterBaseValue;
				break;
			case SimDataTypes.Runes:
				baseValue = runesBaseValue;
				break;
			case SimDataTypes.Souls:
				baseValue = soulsBaseValue;
				break;
			case SimDataTypes.Talisman:
				baseValue = talismanBaseValue;
				break;
			case SimDataTypes.TalismanRecipe:
				baseValue = talismanRecipeBaseValue;
				break;
			case SimDataTypes.CharacterRecipe:
				baseValue = characterRecipeBaseValue;
				break;
			case SimDataTypes.Battle:
				baseValue = battleBaseValue;
				break;
			case SimDataTypes.Quest:
				baseValue = questBaseValue;
				break;
			case SimDataTypes.Actions:
				baseValue = actionBaseValue;
				break;
			case SimDataTypes.Effects:
				baseValue = effectBaseValue;
				break;
			case SimDataTypes.Echoes:
				baseValue = echeosBaseValue;
				break;
			case SimDataTypes.Keys:
				baseValue = keysBaseValue;
				break;
			case SimDataTypes.Costumes:
				baseValue = costumesBaseValue;
				break;
			case SimDataTypes.Modifier:
				baseValue = modifierBaseValue;
				break;
			case SimDataTypes.Fragments:
				baseValue = fragmentBaseValue;
				break;
		}
		return baseValue;
	}
	public static int GetDataBaseAbilityValue(SimEventTypes et) {
		// Only Action and Effect have a block here; other event types give -1.
		int baseValue = -1;
		switch(et) {
			case SimEventTypes.Action:
				baseValue = actionBaseValue;
				break;
			case SimEventTypes.Effect:
				baseValue = effectBaseValue;
				break;
		}
		return baseValue;
	}

	public static bool IsCorrectType(SimTunableObject sto) {
		return IsCorrectType(sto.id, GetDataBaseValue(sto));
	}
	public static bool IsCorrectType(int id, int baseValue) {
		int diff = id - baseValue;
		// The equality test admits the base itself, which id > baseValue excludes. For base
		// 30,000,000, id 30,000,005 gives diff 5 and passes, while 40,000,000 gives diff
		// 10,000,000 and fails.
		return id == baseValue || (id > baseValue && diff < idSpan);
	}

	public static bool IsCorrectAbilityType(int id, SimEventTypes et) {
		int baseValue = GetDataBaseAbilityValue(et);
		int diff = id - baseValue;
		return id == baseValue || (id > baseValue && diff < idSpan);
	}
}
}

/*
 * Maps ability indexes to the item meta keys that hold their levels, and converts levels to and
 * from the text stored there. Player names the user meta keys of the unlocked abilities.
 */
using blackcomb.common.services.players;
using Lornetro;

namespace blackcomb.common.services
{
	public static class MetaKeys
	{
		/// <summary>
		/// Item meta keys of the ability levels, indexed by SimAbilityIndex (the keys CharacterHelper reads).
		/// </summary>
		static readonly string[] AbilityMetaKeys = new string[]
		{
			8824.asDecStr(),
			9148.asDecStr(),
			7355.asDecStr(),
			8103.asDecStr(),
			5895.asDecStr(),
			8225.asDecStr(),
			6501.asDecStr(),
			8627.asDecStr(),
		};

		/// <summary>
		/// The array holds eight keys, so an index outside 0 to 7 throws IndexOutOfRangeException.
		/// </summary>
		public static string GetAbilityMetaKey(SimAbilityIndex index)
		{
			return AbilityMetaKeys[(int)index];
		}

		public static int GetAbilityLevelValue(string value)
		{
			// E.g. "3" gives 3; null or non-numeric text throws.
			return int.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static string GetAbilityLevelString(int level)
		{
			// The inverse of GetAbilityLevelValue: 3 gives "3", in invariant culture.
			return level.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public static class Player
		{
			public const string kPastAbilitiesUnlocked = UserMetaKeys.PAST_ABILITIES_UNLOCKED;
			public const string kFutureAbilitiesUnlocked = UserMetaKeys.FUTURE_ABILITIES_UNLOCKED;
		}
	}
}

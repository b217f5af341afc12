/*
 * Maps data-version keys between short keys and dotted Leanplum variable names.
 * GetConstantsForType reads a type's public const string fields into a dictionary from field name
 * to value, and it serves both DataVersionKeys and LeanplumDataVersionKeys. The two switch methods
 * are exact inverses over the same 26 pairs. Both return any unlisted input unchanged, so unknown
 * keys pass through in either direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public static class LeanplumDataVersionKeyConverter
{
	/// <summary>
	/// Only public static fields that are literal and typed string are taken, so static readonly
	/// strings are left out. Constants on base types are skipped too, since FlattenHierarchy isn't
	/// requested. Keys are field names compared ordinally, and 20 is only the initial capacity.
	/// </summary>
	private static IDictionary<string, string> GetConstantsForType(Type t)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>(20, StringComparer.Ordinal);
		IEnumerable<FieldInfo> enumerable = t.GetFields(BindingFlags.Static | BindingFlags.Public).Where(delegate(FieldInfo x)
		{
			return x.IsLiteral && x.FieldType == typeof(string);
		});
		foreach (FieldInfo item in enumerable)
		{
			// GetValue with a null target works because const fields are static.
			dictionary[item.Name] = (string)item.GetValue(null);
		}
		return dictionary;
	}

	public static IDictionary<string, string> GetDataVersionKeysByVariableName()
	{
		return GetConstantsForType(typeof(blackcomb.common.versioning.DataVersionKeys));
	}

	public static IDictionary<string, string> GetLeanplumKeysByVariableName()
	{
		return GetConstantsForType(typeof(LeanplumDataVersionKeys));
	}

	/// <summary>
	/// The argument is a Leanplum name. Matching is exact and case-sensitive:
	/// "dataVersions.killLoot" gives "killLVer", while "dataversions.killloot" is returned as it
	/// came.
	/// </summary>
	public static string LeanplumKeyToDataVersionKey(string dataKey)
	{
		switch (dataKey)
		{
		case "dataVersions.questLoot":
			return "qstLVer";
		case "dataVersions.questLootOverrides":
			return "qstOvrdLVer";
		case "dataVersions.storyLoot":
			return "stryLVer";
		case "dataVersions.apvpLoot":
			return "apvpLVer";
		case "dataVersions.soulLoot":
			return "soulLVer";
		case "dataVersions.sacrificeLoot":
			return "scrfLVer";
		case "dataVersions.sacrificeVortexLoot":
			return "scrfVtxLVer";
		case "dataVersions.killLoot":
			return "killLVer";
		case "dataVersions.trooperRentalLoot":
			return "trprRntLver";
		case "dataVersions.charSellLoot":
			return "charSellLVer";
		case "dataVersions.taliSellLoot":
			return "talSellLVer";
		case "dataVersions.shardSellLoot":
			return "shardSellLVer";
		case "dataVersions.runeSellLoot":
			return "runeSellLVer";
		case "dataVersions.charPowerupLoot":
			return "charPwrUpLVer";
		case "dataVersions.taliPowerupLoot":
			return "talPwrUpLVer";
		case "playerrank.staminaVersion":
			return "plStmnVer";
		case "playerrank.xpVersion":
			return "plRnkVer";
		case "sacrifice.tierVersion":
			return "scrfTrsVer";
		case "sacrifice.vortexVersion":
			return "vrtxTrsVer";
		case "dataVersions.dailyReward":
			return "drVer";
		case "dataVersions.dailyRewardFriendBonus":
			return "drFrndBnsVer";
		case "dataVersions.dayOfWeekReward":
			return "dwkRwdVer";
		case "dataVersions.s15Rewards":
			return "S15RVer";
		case "dataVersions.newPlayerRewards":
			return "newPlRwrd";
		case "dataVersions.starterPack":
			return "starterVer";
		case "dataVersions.LStarterPack":
			return "lStarterVer";
		// Unlisted names fall through unchanged; a null argument also lands here and comes back as
		// null.
		default:
			return dataKey;
		}
	}

	/// <summary>
	/// The inverse of LeanplumKeyToDataVersionKey. A pair edited in one switch must be edited in
	/// the other to keep round trips intact, for example "plRnkVer" to "playerrank.xpVersion" and
	/// back.
	/// </summary>
	public static string DataVersionKeyToLeanplumKey(string dataKey)
	{
		switch (dataKey)
		{
		case "qstLVer":
			return "dataVersions.questLoot";
		case "qstOvrdLVer":
			return "dataVersions.questLootOverrides";
		case "stryLVer":
			return "dataVersions.storyLoot";
		case "apvpLVer":
			return "dataVersions.apvpLoot";
		case "soulLVer":
			return "dataVersions.soulLoot";
		case "scrfLVer":
			return "dataVersions.sacrificeLoot";
		case "scrfVtxLVer":
			return "dataVersions.sacrificeVortexLoot";
		case "killLVer":
			return "dataVersions.killLoot";
		case "trprRntLver":
			return "dataVersions.trooperRentalLoot";
		case "charSellLVer":
			return "dataVersions.charSellLoot";
		case "talSellLVer":
			return "dataVersions.taliSellLoot";
		case "shardSellLVer":
			return "dataVersions.shardSellLoot";
		case "runeSellLVer":
			return "dataVersions.runeSellLoot";
		case "charPwrUpLVer":
			return "dataVersions.charPowerupLoot";
		case "talPwrUpLVer":
			return "dataVersions.taliPowerupLoot";
		case "plStmnVer":
			return "playerrank.staminaVersion";
		case "plRnkVer":
			return "playerrank.xpVersion";
		case "scrfTrsVer":
			return "sacrifice.tierVersion";
		case "vrtxTrsVer":
			return "sacrifice.vortexVersion";
		case "drVer":
			return "dataVersions.dailyReward";
		case "drFrndBnsVer":
			return "dataVersions.dailyRewardFriendBonus";
		case "dwkRwdVer":
			return "dataVersions.dayOfWeekReward";
		case "S15RVer":
			return "dataVersions.s15Rewards";
		case "newPlRwrd":
			return "dataVersions.newPlayerRewards";
		case "starterVer":
			return "dataVersions.starterPack";
		case "lStarterVer":
			return "dataVersions.LStarterPack";
		default:
			return dataKey;
		}
	}
}

/*
 * Turns JSON text from challenge records into typed objects with tinyjson: each helper loads the
 * text into a Variant with JSON.Load and converts it with JSON.MakeInto. The reward and challenge
 * type helpers first pass the text through TalviNia.ConvertEscapeChars.Substitute and return an
 * empty collection for null or empty input. The definition helpers load the text as given. The
 * file also defines string constants for challenge item, challenge and skill types.
 */
using System;
using System.Collections.Generic;
using common.x.tinyjson;
using common.x.tinyjson.types;


namespace blackcomb.common.services.challenges
{
	public static class ChallengeHelpers
	{
		/// <summary>
		/// For null or empty input, returns a new empty list without logging, so that case needs no
		/// null check; any other text goes through escape substitution before parsing.
		/// </summary>
		public static List<ChallengeItem> DeserializeRewards(String rewards)
		{
			if (string.IsNullOrEmpty (rewards))
			{
				return new List<ChallengeItem> ();
			}

			List<ChallengeItem> challengeItems;
			String escapedChars = TalviNia.ConvertEscapeChars.Substitute (rewards);
			Variant dict = JSON.Load (escapedChars);
			JSON.MakeInto<List<ChallengeItem>> (dict, out challengeItems);
			return challengeItems;
		}

		/// <summary>
		/// Unlike DeserializeRewards, this treats empty input as a setup error: it logs through
		/// GARLETORDebug.LogError and returns an empty dictionary with capacity 0. Any other text
		/// is escape-substituted and converted to a flat string-to-string map.
		/// </summary>
		public static Dictionary<string, string> DeserializeChallengeType (String challengeType)
		{
			if (string.IsNullOrEmpty (challengeType))
			{
				GARLETORDebug.LogError ("The challenge type for a daily challenge was not set.");
				return new Dictionary<string, string> (0);
			}

			Dictionary<string, string> challengeDict;
			String escapedChars = TalviNia.ConvertEscapeChars.Substitute (challengeType);
			Variant dict = JSON.Load (escapedChars);
			JSON.MakeInto<Dictionary<string, string>> (dict, out challengeDict);
			return challengeDict;
		}

		/// <summary>
		/// Converts to the daily definition; the mission and achievement helpers below repeat these
		/// steps for their own types.
		/// </summary>
		public static Lornetro.SimDailyChallengesDefinition GetDailyChallengeSimDef (String serializedChallenge)
		{
			Variant dict = JSON.Load (serializedChallenge);
			Lornetro.SimDailyChallengesDefinition simDefinition;
			JSON.MakeInto<Lornetro.SimDailyChallengesDefinition> (dict, out simDefinition);
			return simDefinition;
		}

		public static Lornetro.SimMissionChallengesDefinition GetMissionChallengeSimDef (String serializedChallenge)
		{
			Variant dict = JSON.Load (serializedChallenge);
			Lornetro.SimMissionChallengesDefinition simDefinition;
			JSON.MakeInto<Lornetro.SimMissionChallengesDefinition> (dict, out simDefinition);
			return simDefinition;
		}

		public static Lornetro.SimAchievementChallengeDefinition GetAchievementChallengeSimDef (String serializedChallenge)
		{
			Variant dict = JSON.Load (serializedChallenge);
			Lornetro.SimAchievementChallengeDefinition simDefinition;
			JSON.MakeInto<Lornetro.SimAchievementChallengeDefinition> (dict, out simDefinition);
			return simDefinition;
		}

		/// <summary>
		/// Parses the text once and reuses the Variant for both conversions. It tries the daily
		/// definition first and returns its id if the conversion gives a non-null object; only
		/// after that does it try the achievement definition. If both are null, it logs the full
		/// serialized text and returns 0, so 0 means not found.
		/// </summary>
		public static Int64 GetChallengeSimDefId(String serializedChallenge)
		{
			Variant dict = JSON.Load (serializedChallenge);
			 
			Lornetro.SimDailyChallengesDefinition dailySimDefinition;
			JSON.MakeInto<Lornetro.SimDailyChallengesDefinition> (dict, out dailySimDefinition);
			if (dailySimDefinition != null)
			{
				// Convert.ToInt64 widens the id to the Int64 return type.
				return Convert.ToInt64 (dailySimDefinition.id);
			}

			Lornetro.SimAchievementChallengeDefinition achievementSimDefinition;
			JSON.MakeInto<Lornetro.SimAchievementChallengeDefinition> (dict, out achievementSimDefinition);
			if (achievementSimDefinition != null)
			{
				return Convert.ToInt64 (achievementSimDefinition.id);
			}

			GARLETORDebug.LogError (String.Format ("Can't find the challenge id for challenge {0}" , serializedChallenge));
			return 0;
		}
	}

	/// <summary>
	/// String constants for item kinds; ChallengeSkillTypes below holds the same seven values.
	/// </summary>
	public class ChallengeItemTypes
	{
		public const String TALISMAN = "talisman";
		public const String CHARACTER = "character";
		public const String SOUL = "soul";
		public const String SKILL_SHARD = "skillShard";
		public const String GOLD = "gold";
		public const String CURRENCY = "currency";
		public const String FRAGMENT = "fragment";
	}

	/// <summary>
	/// Case-sensitive string constants for challenge kinds, with mixed casing such as "APVPMatch"
	/// and "win", so compare against the constants rather than retyped text.
	/// </summary>
	public class ChallengeTypes
	{
		public const String PLAYER_RANK = "playerRank";
		public const String USE_ITEM = "useItem";
		public const String EARN_ITEM = "earnItem";
		public const String POWER_UP = "powerUp";
		public const String EXPAND_INVENTORY = "expandInven";
		public const String SET_TROOPER = "setTrooper";
		public const String SET_REP_CHAR = "setRepCharacter";
		public const String COLLECT_DAILY_REWARD = "collectDailyReward";
		public const String CLEAR_QUEST = "clearQuest";
		public const String CLEAR_CHALLENGE = "clearChallenge";
		public const String APVP_MATCH = "APVPMatch";
		public const String APVP_DEFEND = "APVPDefend";
		public const String APVP_RANK = "APVPRank";
		public const String APVP_DIVISION = "APVPDivision";
		public const String WIN = "win";
		public const String LOSE = "lose";
		public const String SACRIFICE_POINTS = "sacrificeEarnPoints";
		public const String SACRIFICE_TIER = "sacrificeAchieveTier";
		public const String SACRIFICE_EDDIES = "sacrificeEddies";
		public const String SACRIFICE_GUNNER_ASSASSIN = "sacrificeGunnerAssassins";
		public const String SACRIFICE_FIVE_STAR = "sacrificeFiveStar";
		public const String VORTEX_POINTS = "vortexEarnPoints";
		public const String VORTEX_TIER = "vortexAchieveTier";
		public const String VORTEX_CLAIMS = "totalTimesVortexAchieved";
		public const String FRAGMENTS_CLAIM = "claimFragments";
		public const String FRAGMENTS_COLLECT = "collectFragments";
		public const String USE_SKILL = "UseSkill";
		public const String USE_CHARACTER = "UseCharacter";
		public const String EQUIP_TALISMAN_SET = "EquipTalismanSet";
		public const String WIN_WITH_TALISMAN_SET = "WinWithTalismanSet";
		public const String CLEAR_MISSION = "clearMission";
	}

	/// <summary>
	/// Has the same seven names and values as ChallengeItemTypes, so a constant here equals its
	/// counterpart there.
	/// </summary>
	public class ChallengeSkillTypes
	{
		public const String TALISMAN = "talisman";
		public const String CHARACTER = "character";
		public const String SOUL = "soul";
		public const String SKILL_SHARD = "skillShard";
		public const String GOLD = "gold";
		public const String CURRENCY = "currency";
		public const String FRAGMENT = "fragment";
	}
}

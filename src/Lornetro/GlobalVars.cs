/*
 * Holds the game's tuning values as public static fields, filled from the sim data's Variable
 * definitions. Initialize looks each variable up by name, through reflection, among the public
 * static fields and converts its text to the field's type; a field no variable names keeps its
 * default, 0 for numbers and null for strings. The getters read these fields: extra-turn chances
 * come from comma-separated lists, and level caps are picked by star tier and by whether the item
 * is a character or a talisman.
 */
namespace Lornetro
{
    using System;
    using System.Reflection;
    using UnityEngine;

    [Serializable]
    public class GlobalVars
    {
        /// <summary>
        /// Constants are never set from data: Initialize treats a literal field as missing and logs
        /// it.
        /// </summary>
        public const string USER_META_RENTED_AVAILABLE_DATE = "rentedAvailableDate";
        public const string USER_META_RENTED_AVAILABLE_DATE_KEY = "rentedAvailableDate";
        public const string PLAYER_META_REPCHAR_KEY = "repChar";
        public const string UI_TOOLTIP_POOL_NAME = "UITooltipPool";
        public const string UI_ATLAS_POOL_NAME = "UIAtlasPool";
        public const string TALISMAN_TOOLTIP_PREFAB_NAME = "TalismanTooltip";

        /// <summary>
        /// A plain static string, so a variable of this name in the data replaces this default
        /// pattern.
        /// </summary>
        public static string CustomRegexVariableBBB = "[0-9]";

        public static int MaxLevel;

        /// <summary>
        /// Character level caps by star tier, read through MaxLevelForCharacterTier.
        /// </summary>
        public static int CharacterTier1Max;

        public static int CharacterTier2Max;

        public static int CharacterTier3Max;

        public static int CharacterTier4Max;

        public static int CharacterTier5Max;

        /// <summary>
        /// Talisman level caps by star tier, read through MaxLevelForTalismanTier.
        /// </summary>
        public static int TalismanTier1Max;

        public static int TalismanTier2Max;

        public static int TalismanTier3Max;

        public static int TalismanTier4Max;

        public static int TalismanTier5Max;

        public static int SpecialMaxValue;

        public static int SpecialStartValue;

        public static int SpecialIncValue;

        public static int EnergyMaxValue;

        public static int InteractionOK;

        public static int InteractionGood;

        public static int InteractionPerfect;

        public static int InteractionHintInitialCount;

        public static int InteractionHintCountToShow;

        public static int InteractionHintCountToShowFull;

        public static int TapHoldDisplayTime;

        public static int HealthRecoveryPercentPerWave;

        public static int AffinityOffense;

        public static int AffinityDefense;

        public static int AffinityXPBonus;

        public static int GoldValue;

        public static int XPValue;

        public static int PlayerXPValue;

        public static int StaminaValue;

        public static int PremiumValue;

        public static int SocialValue;

        public static int OpenSoulCount;

        public static int TeamDeckCount;

        public static int SecretLocationId;

        public static int TimeRiftDungeonsQuestIdUnlock;

        public static int EddieSlotsQuestIdUnlock;

        public static int BNW_RequiredQuestId;

        public static int BNW_WorldId;

        public static int MandatoryTutorialIndex;

        public static int MinimumLoadingScreenTime;

        public static int NumLoadingTips;

        public static int LoadingTips1Start;

        public static int LoadingTips1Unlock;

        public static int LoadingTips2Start;

        public static int LoadingTips2Unlock;

        public static int NumHelpElements;

        public static int DungeonRefreshTimeInterval;

        public static int MaxTrooperDeletes;

        public static int RecommendedListMax;

        public static int RecommendedLevelLimit;

        public static int RecommendedLastPlayedLimit;

        public static int RecommendedFriendRefreshTime;

        public static int GameplaySpeedPercent1;

        public static int GameplaySpeedPercent2;

        public static int GameplaySpeedPercent3;

        public static int GameplaySpeedLabel1;

        public static int GameplaySpeedLabel2;

        public static int GameplaySpeedLabel3;

        public static int GameplaySpeedLabel4;

        public static int GameplaySpeedLabel5;

        public static int GameAutoplaySpeedPercent;

        // Comma-separated chances (percent) of one more extra turn, by the number of extra turns already taken.
        public static string PvpExtraTurnLimit;

        /// <summary>
        /// Same comma-separated format as PvpExtraTurnLimit, read by GetDungeonExtraTurnLimit.
        /// </summary>
        public static string DungeonExtraTurnLimit;

        public static string CampaignExtraTurnLimit;

        public static int GetSecretLocationId()
        {
            return SecretLocationId;
        }

        public static int GetTeamDeckCount()
        {
            return TeamDeckCount;
        }

        public static int GetGameAutoplaySpeedPercent()
        {
            return GameAutoplaySpeedPercent;
        }

        public static int GetPvpExtraTurnLimit(int extraTurnCount)
        {
            return GetExtraTurnLimit(PvpExtraTurnLimit, extraTurnCount);
        }

        public static int GetDungeonExtraTurnLimit(int extraTurnCount)
        {
            return GetExtraTurnLimit(DungeonExtraTurnLimit, extraTurnCount);
        }

        public static int GetCampaignExtraTurnLimit(int extraTurnCount)
        {
            return GetExtraTurnLimit(CampaignExtraTurnLimit, extraTurnCount);
        }

        /// <summary>
        /// Takes the entry at position extraTurnCount. For example, "50, 25,10" splits into "50", "
        /// 25" and "10", so a count of 1 trims to "25" and returns 25, while a count of 3 is past
        /// the end and returns 0. A null or empty list, a negative count or an entry that does not
        /// parse as an integer also gives 0.
        /// </summary>
        private static int GetExtraTurnLimit(string chances, int extraTurnCount)
        {
            if (string.IsNullOrEmpty(chances))
            {
                return 0;
            }
            string[] values = chances.Split(',');
            if (extraTurnCount < 0 || extraTurnCount >= values.Length)
            {
                return 0;
            }
            int chance;
            return int.TryParse(values[extraTurnCount].Trim(), out chance) ? chance : 0;
        }

        /// <summary>
        /// Star levels 1 to 5 map to their own caps; above 5 uses the tier 5 cap and 0 or below the
        /// tier 1 cap, so star 7 gives CharacterTier5Max and star 0 gives CharacterTier1Max.
        /// </summary>
        public static int MaxLevelForCharacterTier(int starLevel)
        {
            switch (starLevel)
            {
                case 1: return CharacterTier1Max;
                case 2: return CharacterTier2Max;
                case 3: return CharacterTier3Max;
                case 4: return CharacterTier4Max;
                case 5: return CharacterTier5Max;
                default: return starLevel > 5 ? CharacterTier5Max : CharacterTier1Max;
            }
        }

        /// <summary>
        /// Same mapping and clamping as for characters, over the talisman caps.
        /// </summary>
        public static int MaxLevelForTalismanTier(int starLevel)
        {
            switch (starLevel)
            {
                case 1: return TalismanTier1Max;
                case 2: return TalismanTier2Max;
                case 3: return TalismanTier3Max;
                case 4: return TalismanTier4Max;
                case 5: return TalismanTier5Max;
                default: return starLevel > 5 ? TalismanTier5Max : TalismanTier1Max;
            }
        }

        /// <summary>
        /// Every data type other than Characters gets the talisman caps.
        /// </summary>
        public static int GetMaxLevelForItemTier(SimDataTypes dataType, int starLevel)
        {
            if (dataType == SimDataTypes.Characters)
            {
                return MaxLevelForCharacterTier(starLevel);
            }
            return MaxLevelForTalismanTier(starLevel);
        }

        /// <summary>
        /// Copies each Variable definition of the data into the static field of the same name;
        /// fields the data does not name keep what they held.
        /// </summary>
        internal static void Initialize(SimDataManager manager)
        {
            var type = typeof (GlobalVars);
            var dict = manager.GetAllTunableObjectsOfType(SimDataTypes.Variable, 1);
            foreach (var pair in dict)
            {
                var globalVar = pair.Value;
                // Only public static fields match, and the name must match exactly, case included,
                // since no IgnoreCase flag is given.
                var field = type.GetField(globalVar.name, BindingFlags.Public | BindingFlags.Static);
                // A missing field or a constant is logged and skipped, so one unknown variable
                // does not stop the rest.
                if (field == null || field.IsLiteral)
                {
                    GARLETORDebug.LogError(string.Format("No static field found for Library.GlobalVariable with name {0}.", globalVar.name));
                    continue;
                }
                if (field.FieldType == typeof (int))
                {
                    // Text that is not an integer makes int.Parse throw, which ends Initialize and
                    // leaves the variables not yet reached unset.
                    field.SetValue(null, int.Parse((globalVar as SimVariableDefinition).value));
                }
                else if (field.FieldType == typeof (float))
                {
                    field.SetValue(null, float.Parse((globalVar as SimVariableDefinition).value));
                }
                else
                {
                    // Fields of any other type, such as the extra-turn strings, take the text as
                    // it is.
                    field.SetValue(null, (globalVar as SimVariableDefinition).value);
                }
            }
        }
    }
}

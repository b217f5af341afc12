// DO NOT EDIT. This is a generated file. Any modifications to this file will be overwritten on rebuild of GlobalVar.xml


namespace Lornetro
{
    using System;
    using System.Reflection;
    using UnityEngine;
    using lornetro = blackcomb;

    [Serializable]
    public class APVPVars
    {
        public static int MinimumLevelForPVP;

        public static int OpponentListRefreshTime;

        public static int drawButtonThreshold;

        public static int noKillDrawButtonThreshold;

        public static int autoDrawThreshold;

        public static int autoDefeatThreshold;

        public static int ArenaTicketCost;

        public static int OpponentListRefreshCost;

        public static string battleArena;

        public static string battleMusic;

        public static int firstTurnChance;

        public static int secondPlayerEnergyBonus;

        public static int secondPlayerSpecialInitialAmount;

        public static int firstPlayerEnergyBonus;

        public static int firstPlayerSpecialInitialAmount;

        public static int apvpSpecialRate;

        public static int autoDefeatPopupThreshold;

        public static int VPminEarnPerMatch;

        public static int VPmaxEarnPerMatch;

        public static int VPbasePerMatch;

        public static int VPdeltaBonusPercMultiplier;

        public static int VPReduction;

        public static int VPReductionDenominator;

        public static int DefaultVP;

        public static int DefaultDivision;

        public static int OpponentListAutoRefreshTime;

        public static int VPCompressionBase;

        public static int VPCompressionClampMin;

        public static int VPCompressionClampMax;

        public static int VPCompressionTargetMax;

        public static int VPCompressionUnderScale;

        public static int VictoryPointMMRWeight;

        public static int BattlePowerMMRLogWeight;

        public static int TailsmanPowerWeight;

        public static int ForceRefreshMMREaseRate;

        public static int APVPListBeatenBonusStaminaQuantity;

        public static int RankingServerRequestCooolDownTime;

        public static int MaxRevengesPerDayGlobal;

        public static int MaxRevengesPerDayPerPlayer;

        public static int MaxRevengesType;

        public static int APVPTutorialNumber;

        public static int APVPCoinValue;

        public static int APVPTicketValue;

        public static int MatchmakingTableMMRRankMin;

        public static int MatchmakingTableMMRRankMax;

        public static int MatchmakingTableVPRankMin;

        public static int MatchmakingTableVPRankMax;

        public static int MatchmakingRatioMinimumAttacks;

        public static int MatchmakingRatioMinimumDefenses;

        public static int AttackListPlayerMemory;

        public static int AttackListSize;

        public static int MatchmakingRecentlyAttackedReduction;

        public static int MatchmakingNotRecentlyPlayedReduction;

        public static int VPAttackLossReduction;

        public static int VPDefenseLossReduction;

        public static int DefenseListSize;

        public static int TalismanPowerGlobal;

        public static int FakePlayerMaxVP;

        public static int FakePlayerMinVP;

        public static int DeltaStrengthBWFakeGroups;

        public static int MinStrengthFakeGroup;

        public static int MaxStrengthFakeGroup;

        public static int MatchmakingStrengthReduction;
        public static int AttackListMaxAttacks;
        public static int IgnoreFilterCharacterStrength;
        public static int IgnoreFilterTalismanStrength;

        public static int GetMatchmakingRecentlyAttackedReduction(lornetro.common.versioning.IDataVersionProvider dataVersionProvider)
        {
            return MatchmakingRecentlyAttackedReduction;
        }

        public static int GetMatchmakingNotRecentlyPlayedReduction(lornetro.common.versioning.IDataVersionProvider dataVersionProvider)
        {
            return MatchmakingNotRecentlyPlayedReduction;
        }

        public static int GetVPAttackLossReduction(lornetro.common.versioning.IDataVersionProvider dataVersionProvider)
        {
            return VPAttackLossReduction;
        }

        public static int GetVPDefenseLossReduction(lornetro.common.versioning.IDataVersionProvider dataVersionProvider)
        {
            return VPDefenseLossReduction;
        }

        public static int GetDefenseListSize(lornetro.common.versioning.IDataVersionProvider dataVersionProvider)
        {
            return DefenseListSize;
        }

        public static int GetTalismanPowerGlobal(lornetro.common.versioning.IDataVersionProvider dataVersionProvider)
        {
            return TalismanPowerGlobal;
        }

        public static int GetFakePlayerMaxVP(lornetro.common.versioning.IDataVersionProvider dataVersionProvider)
        {
            return FakePlayerMaxVP;
        }

        public static int GetFakePlayerMinVP(lornetro.common.versioning.IDataVersionProvider dataVersionProvider)
        {
            return FakePlayerMinVP;
        }

        public static int GetDeltaStrengthBWFakeGroups(lornetro.common.versioning.IDataVersionProvider dataVersionProvider)
        {
            return DeltaStrengthBWFakeGroups;
        }

        public static int GetMinStrengthFakeGroup(lornetro.common.versioning.IDataVersionProvider dataVersionProvider)
        {
            return MinStrengthFakeGroup;
        }

        public static int GetMaxStrengthFakeGroup(lornetro.common.versioning.IDataVersionProvider dataVersionProvider)
        {
            return MaxStrengthFakeGroup;
        }

        public static int GetMatchmakingStrengthReduction(lornetro.common.versioning.IDataVersionProvider dataVersionProvider)
        {
            return MatchmakingStrengthReduction;
        }
        public static int GetAttackListMaxAttacks(lornetro.common.versioning.IDataVersionProvider dataVersionProvider)
        {
            return AttackListMaxAttacks;
        }
        public static int GetIgnoreFilterCharacterStrength(lornetro.common.versioning.IDataVersionProvider dataVersionProvider)
        {
            return IgnoreFilterCharacterStrength;
        }
        public static int GetIgnoreFilterTalismanStrength(lornetro.common.versioning.IDataVersionProvider dataVersionProvider)
        {
            return IgnoreFilterTalismanStrength;
        }

        internal static void Initialize(SimDataManager manager)
        {
            var type = typeof (APVPVars);
            var dict = manager.GetAllTunableObjectsOfType(SimDataTypes.AsyncPVPVariable, 1);
            foreach (var pair in dict)
            {
                var globalVar = pair.Value;
                var field = type.GetField(globalVar.name);
                if (field == null)
                {
                    GARLETORDebug.LogError(string.Format("No static field found for Library.AsyncPVPVariable with name {0}.", globalVar.name));
                    continue;
                }
                if (field.FieldType == typeof (int))
                {
                    field.SetValue(null, int.Parse((globalVar as SimVariableDefinition).value));
                }
                else if (field.FieldType == typeof (float))
                {
                    field.SetValue(null, float.Parse((globalVar as SimVariableDefinition).value));
                }
                else
                {
                    field.SetValue(null, (globalVar as SimVariableDefinition).value);
                }
            }
        }
    }
}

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
        // NOTE: All arguments that return an integer have been declared "readonly".

        public static readonly int MinimumLevelForPVP;

        public static readonly int OpponentListRefreshTime;

        public static readonly int drawButtonThreshold;

        public static readonly int noKillDrawButtonThreshold;

        public static readonly int autoDrawThreshold;

        public static readonly int autoDefeatThreshold;

        public static readonly int ArenaTicketCost;

        public static readonly int OpponentListRefreshCost;

        public static readonly string battleArena;

        public static readonly string battleMusic;

        public static readonly int firstTurnChance;

        public static readonly int secondPlayerEnergyBonus;

        public static readonly int secondPlayerSpecialInitialAmount;

        public static readonly int firstPlayerEnergyBonus;

        public static readonly int firstPlayerSpecialInitialAmount;

        public static readonly int apvpSpecialRate;

        public static readonly int autoDefeatPopupThreshold;

        public static readonly int VPminEarnPerMatch;

        public static readonly int VPmaxEarnPerMatch;

        public static readonly int VPbasePerMatch;

        public static readonly int VPdeltaBonusPercMultiplier;

        public static readonly int VPReduction;

        public static readonly int VPReductionDenominator;

        public static readonly int DefaultVP;

        public static readonly int DefaultDivision;

        public static readonly int OpponentListAutoRefreshTime;

        public static readonly int VPCompressionBase;

        public static readonly int VPCompressionClampMin;

        public static readonly int VPCompressionClampMax;

        public static readonly int VPCompressionTargetMax;

        public static readonly int VPCompressionUnderScale;

        public static readonly int VictoryPointMMRWeight;

        public static readonly int BattlePowerMMRLogWeight;

        public static readonly int TailsmanPowerWeight;

        public static readonly int ForceRefreshMMREaseRate;

        public static readonly int APVPListBeatenBonusStaminaQuantity;

        public static readonly int RankingServerRequestCooolDownTime;

        public static readonly int MaxRevengesPerDayGlobal;

        public static readonly int MaxRevengesPerDayPerPlayer;

        public static readonly int MaxRevengesType;

        public static readonly int APVPTutorialNumber;

        public static readonly int APVPCoinValue;

        public static readonly int APVPTicketValue;

        public static readonly int MatchmakingTableMMRRankMin;

        public static readonly int MatchmakingTableMMRRankMax;

        public static readonly int MatchmakingTableVPRankMin;

        public static readonly int MatchmakingTableVPRankMax;

        public static readonly int MatchmakingRatioMinimumAttacks;

        public static readonly int MatchmakingRatioMinimumDefenses;

        public static readonly int AttackListPlayerMemory;

        public static readonly int AttackListSize;

        public static readonly int MatchmakingRecentlyAttackedReduction;

        public static readonly int MatchmakingNotRecentlyPlayedReduction;

        public static readonly int VPAttackLossReduction;

        public static readonly int VPDefenseLossReduction;

        public static readonly int DefenseListSize;

        public static readonly int TalismanPowerGlobal;

        public static readonly int FakePlayerMaxVP;

        public static readonly int FakePlayerMinVP;

        public static readonly int DeltaStrengthBWFakeGroups;

        public static readonly int MinStrengthFakeGroup;

        public static readonly int MaxStrengthFakeGroup;

        public static readonly int MatchmakingStrengthReduction;
        public static readonly int AttackListMaxAttacks;
        public static readonly int IgnoreFilterCharacterStrength;
        public static readonly int IgnoreFilterTalismanStrength;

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

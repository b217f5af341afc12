/*
 * Describes a quest loaded from serialized data and exposes it through the quest definition
 * interface. Each of three star objectives has a type, target amount and reward; the interface
 * reports the type by name and looks up a comparison string for it in a static table that the
 * static constructor fills through ResetStaticVariables. Times are stored as ticks and reported to
 * the interface in whole seconds. Related drop info, battles, quest battles and dialogue lines are
 * fetched from DataManager indexes by id, with dialogue lines built once and cached.
 */
using Lornetro;
using ILornetroQuestDef = blackcomb.common.services.quest.IBlackcombQuestDef;
using common.x.tinyjson;
using GARLETOR;
using System;
using System.Collections.Generic;
using blackcomb.common.services.quest;

namespace Lornetro
{
	[Serializable]
    public class SimQuestDefinition : SimEventBaseDefinition, ILornetroQuestDef
    {
        /// <summary>
        /// Star objective fields: each star pairs an objective type with the amount reported as its
        /// objective amount and the reward reported as its reward value.
        /// </summary>
        public SimObjectiveType star1Type;
        public int star1Value;
        public int star1Reward;
        public SimObjectiveType star2Type;
        public int star2Value;
        public int star2Reward;
        public SimObjectiveType star3Type;
        public int star3Value;
        public int star3Reward;
        /// <summary>
        /// Reported to the interface as SuccessToLock.
        /// </summary>
        public int numberofplays;
        /// <summary>
        /// Raw event type number, returned as is through the interface; compare with the EventType
        /// constants below.
        /// </summary>
        public int eventType;
        public string KeyRecipe;
        /// <summary>
        /// Stored in ticks; Duration and CooldownTime turn these into TimeSpans.
        /// </summary>
        public long duration;
        public long cooldownTime;
        public int unlockOffset;
        /// <summary>
        /// Key into DataManager.DropInfoIndex, used by DropInfo.
        /// </summary>
        public string dropInfo;
        public int playBattleCost;
        public int reviveBattleCost;
        public int aiPlayerLevel;
        /// <summary>
        /// Maps an objective type to its comparison string; built by ResetStaticVariables, so it is
        /// non-null once the static constructor has run.
        /// </summary>
        private static Dictionary<SimObjectiveType, string> objectiveTypeToComparisonFunction;
        /// <summary>
        /// Cache for BattleLines, excluded from serialization and filled on first access.
        /// </summary>
        [Exclude]
        private List<SimBattleLineDefinition> _battleLines;

        public SimQuestDefinition()
            : base(SimDataTypes.Quest)
        {

        }

        /// <summary>
        /// Replaces the table with a new dictionary each call, so calling it again discards any
        /// entries added since. Objective types missing from it get an empty comparison string.
        /// </summary>
        public static void ResetStaticVariables()
        {
            objectiveTypeToComparisonFunction = new Dictionary<SimObjectiveType,string>()
            { 
                { SimObjectiveType.UsedSpecialMove, "cs1,>=,cs5" },
                { SimObjectiveType.PerfectHits, "cs2,>=,cs6" },
                { SimObjectiveType.EnemiesKilledWithSpecial, "cs3,>=,cs7" },
                { SimObjectiveType.UsedSummonAbility, "cs4,>=,cs8" },
                { SimObjectiveType.UsedOnlyBasicAbility, "cs5,>=,cs9" },
                { SimObjectiveType.SurvivedWithAllies, "cs6,>=,cs10" },
                { SimObjectiveType.UsedBasicAbility, "cs7,>=,cs15" },
                { SimObjectiveType.UsedEnergyAbility, "cs8,>=,cs16" },
                { SimObjectiveType.UsedTalismanAbility, "cs9,>=,cs17" },
                { SimObjectiveType.TurnsUsed, "cs10,<,cs18" },
                { SimObjectiveType.SecondsTaken, "cs11,<,cs19" },
                { SimObjectiveType.BossesKilledWithSpecial, "cs12,>=,cs20" },
                { SimObjectiveType.HealthPercentageOnWin, "cs13,>=,cs21" },
            };
        }

        #region ILornetroQuestDef interface

        int ILornetroQuestDef.Id
        {
            get
            {
                // id and name come from the base definition.
                return id;
            }
        }

        string ILornetroQuestDef.QuestName
        {
            get
            {
                return name;
            }
        }

        int ILornetroQuestDef.Version
        {
            get
            {
                // Fixed at 1 for every quest.
                return 1;
            }
        }

        string ILornetroQuestDef.Objective1Type
        {
            get
            { 
                // Enum name, for example UsedSpecialMove, rather than its number.
                return star1Type.ToString();
            }
        }
        int ILornetroQuestDef.Objective1Amount
        {
            get 
            {
                return star1Value;
            }
        }
        string ILornetroQuestDef.Objective1LootTable
        {
            get 
            {
                // Loot tables, start, replay and unlock costs and unlock requirements are not
                // carried by this definition and report empty.
                return string.Empty; 
            }
        }
        int ILornetroQuestDef.Objective1RewardValue
        {
            get 
            {
                return star1Reward;
            }
        }
        string ILornetroQuestDef.Objective1ComparisonFunction
        {
            get 
            {
                string comparisonFunction;

                // TryGetValue leaves comparisonFunction null on a miss, so the fallback returns an
                // empty string instead; e.g. a star1Type not in the table gives an empty string.
                if (objectiveTypeToComparisonFunction.TryGetValue(star1Type, out comparisonFunction))
                {
                    return comparisonFunction;
                }

                return string.Empty;
            }
        }

        string ILornetroQuestDef.Objective2Type
        {
            get 
            {
                return star2Type.ToString();
            }
        }
        int ILornetroQuestDef.Objective2Amount
        {
            get 
            {
                return star2Value;
            }
        }
        string ILornetroQuestDef.Objective2LootTable
        {
            get
            {
                return string.Empty; 
            }
        }
        int ILornetroQuestDef.Objective2RewardValue
        {
            get
            {
                return star2Reward;
            }
        }
        string ILornetroQuestDef.Objective2ComparisonFunction
        {
            get 
            {
                string comparisonFunction;

                // Same lookup as the first objective, keyed on star2Type.
                if (objectiveTypeToComparisonFunction.TryGetValue(star2Type, out comparisonFunction))
                {
                    return comparisonFunction;
                }

                return string.Empty;
            }
        }

        string ILornetroQuestDef.Objective3Type
        {
            get 
            {
                return star3Type.ToString();
            }
        }
        int ILornetroQuestDef.Objective3Amount
        {
            get 
            {
                return star3Value;
            }
        }
        string ILornetroQuestDef.Objective3LootTable
        {
            get
            {
                return string.Empty; 
            }
        }
        int ILornetroQuestDef.Objective3RewardValue
        {
            get
            {
                return star3Reward;
            }
        }
        string ILornetroQuestDef.Objective3ComparisonFunction
        {
            get 
            {
                string comparisonFunction;

                // Same lookup, keyed on star3Type.
                if (objectiveTypeToComparisonFunction.TryGetValue(star3Type, out comparisonFunction))
                {
                    return comparisonFunction;
                }

                return string.Empty;
            }
        }
        int ILornetroQuestDef.SuccessToLock 
        {
			get 
			{
				return numberofplays; 
			}
		}
        string ILornetroQuestDef.UnlockRequirements
        {
            get 
            {
                return string.Empty; 
            }
        }
        string ILornetroQuestDef.StartCosts
        {
            get 
            {
                return string.Empty; 
            }
        }
        string ILornetroQuestDef.ReplayCosts
        {
            get 
            {
                return string.Empty; 
            }
        }
        string ILornetroQuestDef.UnlockCosts
        {
            get 
            {
                return string.Empty; 
            }
        }
		string ILornetroQuestDef.CompletedLootTable
		{
			get
			{
                return string.Empty;
			}
		}
        int ILornetroQuestDef.CompletedRewardValue
        {
            get
            {
                // No completion reward is defined here; the value is always 0.
                return 0;
            }
        }
		bool ILornetroQuestDef.IsIncremental
		{
			get 
			{
				return false;
			}
		}
        int ILornetroQuestDef.EventType 
        {
			get 
			{
				return eventType; 
			}
		}
        string ILornetroQuestDef.KeyRecipe 
        {
			get 
			{
				return KeyRecipe; 
			}
		}

		long ILornetroQuestDef.Duration
		{
			get 
			{
                // Truncates to whole seconds: 15,000,000 ticks is 1.5 seconds and is reported as
                // 1.
                return (long)Duration.TotalSeconds;
			}
		}

		long ILornetroQuestDef.CooldownTime
		{
			get 
			{
                // Same conversion as Duration, for cooldownTime.
                return (long)CooldownTime.TotalSeconds;
			}
		}

		int ILornetroQuestDef.UnlockOffset
		{
			get 
			{
                // Passes through the public UnlockOffset property, which returns the unlockOffset
                // field.
                return UnlockOffset;
			}
		}
        #endregion

        public TimeSpan Duration
        {
            get
            {
                // One tick is 100 nanoseconds, so 36,000,000,000 ticks gives one hour.
                return TimeSpan.FromTicks(duration);
            }
        }

        public TimeSpan CooldownTime
        {
            get
            {
                return TimeSpan.FromTicks(cooldownTime);
            }
        }

        public int UnlockOffset
        {
            get
            {
                return unlockOffset;
            }
        }

        /// <summary>
        /// The drop info (result of a successful quest) for this quest.
        /// </summary>
        [Exclude]
        public SimDropInfoDefinition DropInfo
        {
            get
            {
                SimDropInfoDefinition definition = null;
                // Leaves definition null when the index has no entry for dropInfo, so callers must
                // handle a null result.
                DataManager.DropInfoIndex.TryGetValue(dropInfo, out definition);
                return definition;
            }
        }

        /// <summary>
        /// Get the battles for this quest
        /// </summary>
        [Exclude]
        public List<SimBattleDefinition> Battles
        {
            get
            {
                // Looked up on every access; nothing is cached.
                return DataManager.BattleIndex.GetBattlesByQuestId(id);
            }
        }

        /// <summary>
        /// Get the QuestBattle data for this quest
        /// </summary>
        [Exclude]
        public List<SimQuestBattleDefinition> QuestBattles
        {
            get
            {
                // Also looked up on every access, unlike BattleLines.
                return DataManager.QuestBattleIndex.GetQuestBattlesByQuestId(id);
            }
        }

        /// <summary>
        /// Get the dialogue
        /// </summary>
        [Exclude]
        public List<SimBattleLineDefinition> BattleLines
        {
            get
            {
                // Built only once: after the first call the same list is returned even if the
                // indexes change later, and callers that modify it modify the cache.
                if (_battleLines == null)
                {
                    List<SimQuestBattleDefinition> questBattles = DataManager.QuestBattleIndex.GetQuestBattlesByQuestId(id);

                    // Starts with room for 16 lines; it grows if the battles hold more.
                    _battleLines = new List<SimBattleLineDefinition>(16);

                    foreach (SimQuestBattleDefinition questBattle in questBattles)
                    {
                        // Lines are appended in quest battle order, each battle's lines kept
                        // together.
                        List<SimBattleLineDefinition> battleLines = DataManager.BattleLineIndex.GetBattleLinesByBattleId(questBattle.battleId);

                        _battleLines.AddRange(battleLines);
                    }
                }

                return _battleLines;
            }
        }

        public string DifficultyName
        {
            get
            {
                // Location comes from the base definition; with no location the name is empty.
                if(Location != null)
                {
                    return Location.DifficultyName;
                }
                return string.Empty;
            }
        }

        // The eventType values of the quests that play as dungeons.
        public static class EventType
        {
            /// <summary>
            /// Each constant is the int value of a BlackcombQuestDefEventType member, for comparing
            /// against eventType.
            /// </summary>
            public const int Challenge = (int)BlackcombQuestDefEventType.EVENT;
            public const int WorldBoss = (int)BlackcombQuestDefEventType.SECRET_LOCATION;
            public const int DailyDungeon = (int)BlackcombQuestDefEventType.REGULAR_DUNGEON;
        }

        static SimQuestDefinition()
        {
            // Runs before first use of the type, so the comparison getters never see a null table.
            ResetStaticVariables();
        }
    }
}

/*
 * Character tuning and the XP arithmetic used for levelling. PlayerRankDataIndexes holds fixed
 * positions into rank data rows, plus two static helpers over an XP threshold array: one applies
 * an XP award and reports whether the level rose, the other gives the bounds of the current
 * level's progress. SimCharacterDefinition holds base stats with per-level growth, ability ids and
 * levels, and talisman slot affinities. It resolves linked curves, recipes, AI archetypes and
 * abilities through DataManager. Its template constructor builds a levelled instance by scaling
 * base stats with the growth curve.
 */
using common.x.tinyjson;
using TalviNia;
using System;

namespace Lornetro
{
    public class PlayerRankDataIndexes
    {
        public const int XP = 0;
        public const int Cost = 1;
        public const int Stamina = 2;
        public const int Friends = 3;
        
        public const int EnergyStart = 4;
        public const int EnergyInc = 5;
        public const int EnergyMax = 6;
        public const int EnergyLevelDesc = 7;
		
		/// <summary>
		/// xpRanges[n] is the total XP needed to leave level n, so the array needs at least
		/// maxLevel entries. Example: xpRanges {0,100,250,500}, level 1 of max 3, 90 XP plus 200
		/// gives 290; 290 passes 100 and 250, so the level becomes 3, XP is capped at xpRanges[2] =
		/// 250 and the result is true.
		/// </summary>
		public static bool CalculateLevelChange( int[] xpRanges, long inLevel, long maxLevel, int inXp, int xpAwarded, out long outLevel, out int outXp )
		{
            outLevel = inLevel;
			outXp = inXp;
			// At the cap the award is dropped and both outputs keep their inputs.
			if (inLevel == maxLevel )
            {
                return false;
            }

			outXp = inXp + xpAwarded;
			
			while ( outLevel < maxLevel )
			{
				int levelThreshold = xpRanges[ outLevel ];

				if ( outXp < levelThreshold )
				{
					break;
				}

				++outLevel;
			}

			// Keeps XP at the last threshold once the cap is reached, so surplus XP is not
			// carried.
			if ( outLevel == maxLevel )
			{
				outXp = Math.Min( outXp, xpRanges[outLevel-1] );
			}
			
			return inLevel != outLevel;
		}
		
		/// <summary>
		/// Gives the XP at which the current level began and the XP that reaches the next. Levels 0
		/// and 1 both read xpRanges[0] and xpRanges[1]; level 3 reads xpRanges[2] and xpRanges[3]
		/// with nextLevel 4. At or above MaxLevel-1 the level is clamped and lastXp equals nextXp.
		/// </summary>
		public static void GetProgressToNextLevel ( int[] xpRanges, int inLevel, out int lastXp, out int nextLevel, out int nextXp )
		{
			if (inLevel >= GlobalVars.MaxLevel-1)
			{
				nextLevel = inLevel = GlobalVars.MaxLevel-1;
                nextXp = xpRanges[inLevel];
				lastXp = xpRanges[inLevel];
			}
            else
            {
                nextLevel = inLevel + 1;
                nextXp = xpRanges[Math.Max(1,inLevel)];
                lastXp = xpRanges[Math.Max(1,inLevel) - 1];
            }
		}
	}
	
	[Serializable]
	public class SimCharacterDefinition : SimItemUpgradeableDefinition
	{
		public int unitNumber;
		public int hp;
		public int hpGrowth;
		public int atk;
		public int atkGrowth;
		public int def;
		public int defGrowth;
		public int ap;
		public int apGrowth;
		public int mr;
		public int mrGrowth;
		public int sp;
		public int spGrowth;	
		public int coolDown;
		public bool flagged;
		public bool muted;
		public int sacrificeValue;

		public int basicAbilityPast;
		public int basicAbilityPresent;
		public int basicAbilityFuture;
		
		public int basicAbilityPastLevel;
		public int basicAbilityPresentLevel;
		public int basicAbilityFutureLevel;

		public int energyAbilityPast;
		public int energyAbilityPresent;
		public int energyAbilityFuture;

		public int energyAbilityPastLevel;
		public int energyAbilityPresentLevel;
		public int energyAbilityFutureLevel;

		
		public int specialAbility_1;
		public int specialAbility_2;
		public int specialAbility_1Level;
		public int specialAbility_2Level;
		public int passiveEffect;
		public int passiveEffectLevel;
			
		public string characterScriptableObject;

		public string spriteName;
		public string spritePath;
		public int lootTable;
		public string killLootTable;
		public int killValueOverride;
		public int partyCost;
		
		public int aiArchetype;
		
		/// <summary>
		/// A passiveEffect of -1 marks no passive; PassiveEffectObject and the ability lookups only
		/// act on ids above 0.
		/// </summary>
		public SimCharacterDefinition() : base (SimDataTypes.Characters) 
		{
			passiveEffect = -1;
			characterScriptableObject = string.Empty;
			spriteName = string.Empty;
			spritePath = string.Empty;
			coolDown = 0;
		}
		
		/// <summary>
		/// Builds a levelled copy of a template. DataManager is assigned before GrowthCurve is read
		/// below, because that property queries it.
		/// </summary>
		public SimCharacterDefinition(SimCharacterDefinition template, int level = 1, int[] abilityLevels = null) : base (SimDataTypes.Characters, template)
		{
			passiveEffect = -1;
			characterScriptableObject = string.Empty;
			
			spriteName = string.Empty;
			spritePath = string.Empty;
			this.level = level;

			// Copy the tuning template so we have our own copy
			DataManager = template.DataManager;
			
			unitNumber = template.unitNumber;
			agentType = template.agentType;
			classType = template.classType;
			hp = template.hp;
			hpGrowth = template.hpGrowth;
			atk = template.atk;
			atkGrowth = template.atkGrowth;
			def = template.def;
			defGrowth = template.defGrowth;
			ap =template.ap;
			apGrowth = template.apGrowth;
			mr = template.mr;
			mrGrowth = template.mrGrowth;
			sp = template.sp;
			spGrowth = template.spGrowth;	
			coolDown = template.coolDown;
			flagged = template.flagged;
			muted = template.muted;

			var curve = GrowthCurve;
			if (curve!=null)
			{
				// Levels past the curve's end use its last entry; this changes only the local
				// level used as an index, so this.level keeps the requested value.
				if (curve.Data.Length < level)
				{
					level = curve.Data.Length; 
				}

				// Each stat is its base plus the curve value times its growth. Example: level 5
				// with curve.Data[4] = 8, hp 100 and hpGrowth 12 gives hp 196. Level must be at
				// least 1 here, because level-1 indexes the curve.
				var index = curve.Data [level-1];

				this.hp = template.hp + (index * template.hpGrowth);
				this.ap = template.ap + (index * template.apGrowth);
				this.mr = template.mr + (index * template.mrGrowth);
				this.sp = template.sp + (index * template.spGrowth);
				this.atk = template.atk + (index * template.atkGrowth);
				this.def = template.def + (index * template.defGrowth);
			}

			this.talismanSlot_1 = template.talismanSlot_1;
			this.talismanSlot_2 = template.talismanSlot_2;
			this.talismanSlot_3 = template.talismanSlot_3;
			this.talismanSlot_4 = template.talismanSlot_4;
			this.talismanSlot_5 = template.talismanSlot_5;
			this.talismanSlot_6 = template.talismanSlot_6;
			
			this.basicAbilityPast = template.basicAbilityPast;
			this.basicAbilityPresent = template.basicAbilityPresent;
			this.basicAbilityFuture = template.basicAbilityFuture;
			
			this.energyAbilityPast = template.energyAbilityPast;
			this.energyAbilityPresent = template.energyAbilityPresent;
			this.energyAbilityFuture = template.energyAbilityFuture;

			this.specialAbility_1 = template.specialAbility_1;
			this.specialAbility_2 = template.specialAbility_2;
			this.passiveEffect = template.passiveEffect;

			// abilityLevels must hold at least eight entries in this order; specialAbility_2Level
			// is not set from it. When it is null, none of the level fields is copied from the
			// template and each stays 0.
			if (null != abilityLevels)
			{   // Use the provided ability levels, over the defaults
				this.basicAbilityPastLevel = abilityLevels[0];
				this.basicAbilityPresentLevel = abilityLevels[1];
				this.basicAbilityFutureLevel = abilityLevels[2];
				
				this.energyAbilityPastLevel = abilityLevels[3];
				this.energyAbilityPresentLevel = abilityLevels[4];
				this.energyAbilityFutureLevel = abilityLevels[5];
					
				this.specialAbility_1Level = abilityLevels[6];
				this.passiveEffectLevel = abilityLevels[7];
			}	

			this.evolutionRecipies = template.evolutionRecipies;
			this.characterScriptableObject = template.characterScriptableObject;
			
			this.spriteName	= template.spriteName;		
			this.lootValue = template.lootValue;
			this.lootValueOverride = template.lootValueOverride;
			this.lootTable = template.lootTable;
			this.killLootTable = template.killLootTable;
			this.killValueOverride = template.killValueOverride;
			this.partyCost = template.partyCost;
			
			this.aiArchetype = template.aiArchetype;
			
			this.sacrificeValue = template.sacrificeValue;
		}
		
		[Exclude]
		public SimAIArchitypeDefinition AiArchetypeDefinition
		{
			get
			{   
				SimTunableObject def = null;
				// An aiArchetype of 0 means none; an unknown id or an object of another type also
				// gives null.
				if (aiArchetype!=0)
				{
					DataManager.GetAllTunableObjectsOfType(SimDataTypes.AIArchetype).TryGetValue(aiArchetype, out def);
				}
				return def as SimAIArchitypeDefinition;
			}
		}
		
		[Exclude]
		override public SimRecipeDefinition EvolutionRecipe
		{
			get 
			{	
				// Unlike the other lookups this indexes and casts directly, so an object of
				// another type under that id raises InvalidCastException.
				return (SimRecipeDefinition) DataManager.GetAllTunableObjectsOfType(SimDataTypes.CharacterRecipe)[evolutionRecipies];
			}
		}
		
		[Exclude]
		public override SimGrowthCurveDefinition GrowthCurve
		{
			get
			{
				SimTunableObject simCurve = null;
				// TryGetValue leaves simCurve null for an unknown id, which makes the template
				// constructor skip stat scaling.
				DataManager.GetAllTunableObjectsOfType(SimDataTypes.CharacterCurve).TryGetValue(growthCurve, out simCurve);
			
				return simCurve as SimGrowthCurveDefinition;
			}
		}
		
		[Exclude]
		public override SimGrowthCurveDefinition RankDefinition
		{
			get
			{
				SimTunableObject rankCurve = null;
				// Rank data is keyed by starLevel, not by level.
				DataManager.GetAllTunableObjectsOfType(SimDataTypes.CharacterRankData).TryGetValue(starLevel, out rankCurve);
				return rankCurve as SimGrowthCurveDefinition;
			}
		}		
		
		[Exclude]
		public SimCharacterDefinition EvolutionProgression
		{
			get
			{
				return base.EvolutionProgression as SimCharacterDefinition;
			}
		}
		
		[Exclude]
		public override int MaxLevel
		{
			get
			{
				// The level cap depends only on the star tier.
				return GlobalVars.MaxLevelForCharacterTier (starLevel); 
			}
		}
		
		[Exclude]
		public SimTunableObject PassiveEffectObject
		{
			get
			{
				if (passiveEffect > 0)
				{
					return DataManager.GetAllTunableObjectsOfType(SimDataTypes.Effects)[passiveEffect];
				}
				return null;
			}
		}
		
		/// <summary>
		/// Special maps to specialAbility_1 only and Passive to passiveEffect; any index outside
		/// the eight cases returns 0.
		/// </summary>
		public int GetAbilityIDForIndex(SimAbilityIndex abilityIndex)
		{
			var abilityID = 0;
			switch (abilityIndex)
			{
				case SimAbilityIndex.BasicPast:
					abilityID = basicAbilityPast;
					break;
				case SimAbilityIndex.BasicPresent:
					abilityID = basicAbilityPresent;
					break;
				case SimAbilityIndex.BasicFuture:
					abilityID = basicAbilityFuture;
					break;
				case SimAbilityIndex.EnergyPast:
					abilityID = energyAbilityPast;
					break;
				case SimAbilityIndex.EnergyPresent:
					abilityID = energyAbilityPresent;
					break;
				case SimAbilityIndex.EnergyFuture:
					abilityID = energyAbilityFuture;
					break;
				case SimAbilityIndex.Special:
					abilityID = specialAbility_1;
					break;
				case SimAbilityIndex.Passive:
					abilityID = passiveEffect;
					break;
			}
			return abilityID;
		}

		public SimAbilityLevelDefinition GetAbilityDefinitionForIndex(SimAbilityIndex abilityIndex)
		{
			var effectID = GetAbilityIDForIndex(abilityIndex);
			return GetAbilityLevelDefinitionByActionID(effectID);
		}

		/// <summary>
		/// Ids of 0 or below, including the -1 passive default, return null without a lookup, as do
		/// unknown ids and objects of another type.
		/// </summary>
		public SimAbilityLevelDefinition GetAbilityLevelDefinitionByActionID (int actionID)
		{
			var allAbilities = DataManager.GetAllTunableObjectsOfType(SimDataTypes.CharacterAbilityLevels);
			SimTunableObject ability = null;
			
			if (actionID > 0)
			{                                    
				allAbilities.TryGetValue(actionID, out ability);
			}
			
			return ability as SimAbilityLevelDefinition;
		}

		public override bool Validate()
		{ 
			// Raises any level below 1 to 1 before base validation runs.
			if (level < 1)
			{
				level = 1;
			}
			return base.Validate();
		}

		public override SimItemAffinityTypes Affinity
		{
			get
			{
				// Each listed class maps to one affinity; any other class gives None.
				switch (classType)
				{
					case SimCharacterClassTypes.Assassin:
						return SimItemAffinityTypes.Void;
					case SimCharacterClassTypes.Fighter:
						return SimItemAffinityTypes.Present;
					case SimCharacterClassTypes.Gunner:
						return SimItemAffinityTypes.Space;
					case SimCharacterClassTypes.Mage:
						return SimItemAffinityTypes.Future;
					case SimCharacterClassTypes.Tank:
						return SimItemAffinityTypes.Past;
					default:
						return SimItemAffinityTypes.None;
				}
			}
		}

		public SimItemAffinityTypes GetAffinityForTalismanSlotIndex (int index)
		{
			// Slot indexes are 1-based, 1 to 6; anything else logs an error and returns None.
			switch (index)
			{
				case 1:
					return this.talismanSlot_1;
				case 2:
					return this.talismanSlot_2;
				case 3:
					return this.talismanSlot_3;
				case 4:
					return this.talismanSlot_4;
				case 5:
					return this.talismanSlot_5;
				case 6:
					return this.talismanSlot_6;
				default:
					GARLETORDebug.LogError ("GetAffinityForTalismanSlotIndex: Invalid index");
					return SimItemAffinityTypes.None;
			}
		}
	}
	
	[Serializable]
	public class SimCharacterRecipeDefinition : SimRecipeDefinition
	{
		public SimCharacterRecipeDefinition() : base ( SimDataTypes.CharacterRecipe, SimDataTypes.Echoes ) {}
	}
}

/*
 * Wraps a character definition for UI use, exposing its stats, ability ids, class, cost and
 * evolution data as read-only properties, plus static comparers for sorting lists of characters.
 * Each constructor sets the wrapped definition (simDefinition, read back through SimDefinition),
 * and some also set BaseSimDefinition, the unlevelled entry looked up by id. The levelled
 * constructors build a new definition for the requested level. Talismans, the availability flag
 * and the model asset are held alongside, and Model works only after SetScriptableObject has
 * supplied the asset.
 */
using System;
using UnityEngine;
using TalviNia;
using Lornetro;

    public class CharacterViewModel : ItemViewModel
    {
        /// <summary>
        /// Stores the given definition as is and leaves BaseSimDefinition and the talismans null.
        /// </summary>
        public CharacterViewModel(SimCharacterDefinition scd)
        {
            simDefinition = scd;
        }
        
        public CharacterViewModel(long simDefId)
        {
            // The id is cast to int for the lookup, and the same looked-up definition serves as
            // both the current and the base definition; a result that is not a
            // SimCharacterDefinition becomes null through the as cast.
            this.simDefinition = this.BaseSimDefinition = GameLoader.DataManager.GetTunableObjectOfType (SimDataTypes.Characters, (int)simDefId) as SimCharacterDefinition;
        }

        #region Constructors

        public CharacterViewModel(SimCharacterDefinition scd, int level, SimTalismanDefinition[] talismanDefs = null)
        {
            // Builds a separate definition at the requested level instead of keeping scd, then
            // fetches the base entry by the new definition's id; talismanDefs is not passed into
            // the copy but kept in characterTalismans, and is null by default.
            this.simDefinition = new SimCharacterDefinition (scd, level, null);
            this.BaseSimDefinition = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Characters, this.SimDefinition.id) as SimCharacterDefinition;
            this.characterTalismans = talismanDefs;
        }

        public CharacterViewModel(long simDefId, int level)
        {
            // The base must be fetched first because the levelled definition is built from it.
            this.BaseSimDefinition = GameLoader.DataManager.GetTunableObjectOfType (SimDataTypes.Characters, (int)simDefId) as SimCharacterDefinition;
            this.simDefinition = new SimCharacterDefinition (this.BaseSimDefinition, level);
        }

        /// <summary>
        /// Leaves every definition null, so the stat properties would throw a
        /// NullReferenceException if read on this instance.
        /// </summary>
        public CharacterViewModel()
        {
        }

        #endregion

        #region Private Members

        protected SimCharacterDefinition SimDefinition
        {
            // The as cast yields null when the stored definition is some other type, and every
            // property below dereferences the result without a check.
            get { return this.simDefinition as SimCharacterDefinition;}
        }

		protected SimCharacterDefinition BaseSimDefinition
		{
			get;
			set;
		}

        private CharacterScriptableObject scriptableObject;

        /// <summary>
        /// Starts out false, is changed only through IsNotAvailable, and feeds the availability
        /// comparers.
        /// </summary>
        private bool isNotAvailable = false;

        private SimTalismanDefinition[] characterTalismans;

        #endregion

        #region Public Members

        public int HP
        {
            get { return SimDefinition.hp; }
        }

        public int ATK
        {
            get { return SimDefinition.atk; }
        }

        public int DEF
        {
            get { return SimDefinition.def; }
        }

        public int AP
        {
            get { return SimDefinition.ap; }
        }

        public int MR
        {
            get { return SimDefinition.mr; }
        }

        public int SP
        {
            get { return SimDefinition.sp; }
        }

        /// <summary>
        /// True when the definition has an evolution target; CharacterEvolution returns that same
        /// target.
        /// </summary>
        public bool HasEvolution
		{
			get { return SimDefinition.EvolutionProgression != null; }
		}

        public bool IsNotAvailable
        {
            get { return this.isNotAvailable; }
            set { this.isNotAvailable = value; }
        }
        
        public SimCharacterDefinition CharacterEvolution
        {
            get { return SimDefinition.EvolutionProgression; }
        }

        public override int Level
        {
            get { return this.SimDefinition.level; }
        }

        public int MaxLevel
        {
            get { return this.SimDefinition.MaxLevel; }
        }
        
        public SimAgentTypes AgentType
        {
        	get { return SimDefinition.agentType; }
        }

        public int BasicAbilityPastId
        {
            get { return SimDefinition.basicAbilityPast; }
        }

        public int BasicAbilityPresentId
        {
            get { return SimDefinition.basicAbilityPresent; }
        }

        public int BasicAbilityFutureId
        {
            get { return SimDefinition.basicAbilityFuture; }
        }

        public int EnergyAbilityPastId
        {
            get { return SimDefinition.energyAbilityPast; }
        }

        public int EnergyAbilityPresentId
        {
            get { return SimDefinition.energyAbilityPresent; }
        }

        public int EnergyAbilityFutureId
        {
            get { return SimDefinition.energyAbilityFuture; }
        }

        /// <summary>
        /// Only the first special ability slot is exposed.
        /// </summary>
        public int SpecialAbility
        {
            get { return SimDefinition.specialAbility_1; }
        }

        public int PassiveAbility
        {
            get { return SimDefinition.passiveEffect; }
        }

        public SimTalismanDefinition[] Talisman
        {
            get { return characterTalismans; }
        }

        public SimCharacterClassTypes Class
        {
            get { return SimDefinition.classType; }
        }

        public SimRecipeDefinition EvolutionRecipe
        {
            get { return SimDefinition.EvolutionRecipe;}
        }

        public int PartyCost
        {
            get { return SimDefinition.partyCost; }
        }

        public bool Muted
		{
			get { return SimDefinition.muted; }
		}

		public string Icon
        {
            get { return this.SimDefinition.spriteName; }
        }

        /// <summary>
        /// Reads the asset given to SetScriptableObject; before that call scriptableObject is null
        /// and this getter throws.
        /// </summary>
        public GameObject Model
        {
            get { return this.scriptableObject.modelPrefab; }
        }

        #endregion

        public void SetScriptableObject(CharacterScriptableObject cso)
        {
            this.scriptableObject = cso;
        }

        /// <summary>
        /// Returns the asset name stored on the definition, not the asset itself, which is supplied
        /// separately through SetScriptableObject.
        /// </summary>
        public string GetScriptableObjectName()
        {
            return this.SimDefinition.characterScriptableObject;
        }

        public int SimAbilityForIndex(SimAbilityIndex index)
        {
            return SimDefinition.GetAbilityIDForIndex(index);
        }

        /// <summary>
        /// Slot affinity comes from the definition, not from the talismans held in
        /// characterTalismans.
        /// </summary>
        public SimItemAffinityTypes AffinityTypeForSlot(int slotIndex) {
            return SimDefinition.GetAffinityForTalismanSlotIndex(slotIndex);
        }

        #region Sorting

        /// <summary>
        /// Comparison delegates for List.Sort, where a negative result puts x first: with levels 3
        /// and 7, LevelSorterAsc returns a negative value so 3 comes first, and the Desc variant
        /// swaps the operands so 7 comes first.
        /// </summary>
        public static int LevelSorterAsc(CharacterViewModel x, CharacterViewModel y)
        {
            return x.SimDefinition.level.CompareTo(y.SimDefinition.level);
        }

        public static int LevelSorterDesc(CharacterViewModel x, CharacterViewModel y)
        {
            return y.SimDefinition.level.CompareTo(x.SimDefinition.level);
        }

        public static int AgentSorterAsc(CharacterViewModel x, CharacterViewModel y)
        {
            return x.SimDefinition.agentType.CompareTo(y.SimDefinition.agentType);
        }

        public static int AgentSorterDesc(CharacterViewModel x, CharacterViewModel y)
        {
            return y.SimDefinition.agentType.CompareTo(x.SimDefinition.agentType);
        }

        /// <summary>
        /// Cost ordering compares the definitions' lootValue, not partyCost.
        /// </summary>
        public static int CostSorterAsc(CharacterViewModel x, CharacterViewModel y)
        {
            return x.SimDefinition.lootValue.CompareTo(y.SimDefinition.lootValue);
        }

        public static int CostSorterDesc(CharacterViewModel x, CharacterViewModel y)
        {
            return y.SimDefinition.lootValue.CompareTo(x.SimDefinition.lootValue);
        }

        public static int FlaggedSorterAsc(CharacterViewModel x, CharacterViewModel y)
        {
            return x.SimDefinition.flagged.CompareTo(y.SimDefinition.flagged);
        }

        public static int FlaggedSorterDesc(CharacterViewModel x, CharacterViewModel y)
        {
            return y.SimDefinition.flagged.CompareTo(x.SimDefinition.flagged);
        }

        public static int IdSorterAsc(CharacterViewModel x, CharacterViewModel y)
        {
            return y.SimDefinition.flagged.CompareTo(x.SimDefinition.flagged);
        }
        
        /// <summary>
        /// Booleans order false before true, so this puts characters with IsNotAvailable false
        /// first, and AvailableSorterAsc puts those with it true first.
        /// </summary>
        public static int AvailableSorterDesc(CharacterViewModel x, CharacterViewModel y)
        {
            return x.IsNotAvailable.CompareTo(y.IsNotAvailable);
        }
        
        public static int AvailableSorterAsc(CharacterViewModel x, CharacterViewModel y)
        {
            return y.IsNotAvailable.CompareTo(x.IsNotAvailable);
        }

        /// <summary>
        /// Builds a new array on each call, pairing each sort type id and its localised label with
        /// an ascending and a descending comparer; the labels are fetched from LocManager every
        /// time.
        /// </summary>
        public static SortingParameter<CharacterViewModel>[] GetSortingParameters()
        {
            return new SortingParameter<CharacterViewModel>[]
            {
                new SortingParameter<CharacterViewModel>((int)PivotBtn.SortType.Agent, LocManager.Instance.GetLocString(ItemButton.AGENT_STRING_ID), AgentSorterAsc, AgentSorterDesc),
                new SortingParameter<CharacterViewModel>((int)PivotBtn.SortType.Class, LocManager.Instance.GetLocString(ItemButton.CLASS_STRING_ID), ClassSorterAsc, ClassSorterDesc),
                new SortingParameter<CharacterViewModel>((int)PivotBtn.SortType.Cost, LocManager.Instance.GetLocString(ItemButton.COST_STRING_ID), StarsSorterAsc, StarsSorterDesc)
            };
        }

        #endregion

    }

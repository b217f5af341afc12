/*
 * Serializable tuning data for character abilities: per-effect level tables, per-ability level
 * definitions that carry energy costs, effect lists and description values, and ability sets that
 * assign a level to each ability slot. Level and set objects register under their SimDataTypes
 * category through the SimTunableObject base constructor. SimAbilitySetDefinition turns a
 * SimAbilityIndex into the matching level field.
 */
using System;
using System.Collections.Generic;

namespace Lornetro
{
	[Serializable]
	public class SimEffectParameterDefinition
	{
		public int effectId;
		public int effectOrder;
		public string type;
		public int[] levels;
		
		public override string ToString ()
		{   
			return "[SimEffectParameterDefinition: effectId=" + effectId + ", type=" + type + "]";
		} 
	}

	[Serializable]
	public class SimAbilityLevelDefinition : SimTunableObject
	{
		public int maxLevel;
		public int abilityId;
		public int[] energyCosts;
		public List<SimEffectParameterDefinition> effects;
		public Dictionary<string,int[]> descriptions;
		public string icon;
		
		/// <summary>
		/// Starts the collections empty rather than null, so a definition with no tuned costs,
		/// effects or descriptions can still be iterated.
		/// </summary>
		public SimAbilityLevelDefinition () : base (SimDataTypes.CharacterAbilityLevels)
		{
			this.energyCosts = new int[0];
			this.effects = new List<SimEffectParameterDefinition>();
			this.descriptions = new Dictionary<string, int[]>(); 
		}

		public override string ToString() {   
			return "[SimAbilityLevelDefinition: abilityId=" + abilityId + ", name=" + name + "]";
		}
	}
	
	[Serializable]
	public class SimAbilitySetDefinition : SimTunableObject
	{
		public int basicPastLevel;
		public int basicPresentLevel;
		public int basicFutureLevel;
		public int energyPastLevel;
		public int energyPresentLevel;
		public int energyFutureLevel;
		public int specialLevel;
		public int passiveLevel;
		
		public SimAbilitySetDefinition () : 
			base (SimDataTypes.AbilityLevelSets) {}
		
		/// <summary>
		/// Maps each of the eight SimAbilityIndex cases to its level field; any other value, such
		/// as an out-of-range cast integer, throws KeyNotFoundException.
		/// </summary>
		public int GetLevelForIndex(SimAbilityIndex index)
		{
			switch(index)
			{
			case SimAbilityIndex.BasicPast :
				return basicPastLevel;
			case SimAbilityIndex.BasicPresent :
				return basicPresentLevel;
			case SimAbilityIndex.BasicFuture :
				return basicFutureLevel;
			case SimAbilityIndex.EnergyPast :
				return energyPastLevel;
			case SimAbilityIndex.EnergyPresent :
				return energyPresentLevel;
			case SimAbilityIndex.EnergyFuture :
				return energyFutureLevel;
			case SimAbilityIndex.Special :
				return specialLevel;
			case SimAbilityIndex.Passive :
				return passiveLevel;
			}
			throw new KeyNotFoundException("Unknown SimAbilityIndex: " + index);
		}
	}
}

/*
 * Definition of items that level up and evolve. It adds to item definitions a level, a growth
 * curve id, evolution ids, agent, class and affinity types, and six talisman slot affinities. The
 * template constructor copies everything from level through affinityType on top of the base item
 * fields. GrowthCurve and RankDefinition are virtual and return null here.
 */
using System;
using common.x.tinyjson;

namespace Lornetro
{
	[Serializable]
	public class SimItemUpgradeableDefinition : SimItemDefinition
	{
		public int level = 1;
		public int growthCurve;
		public int evolutionRecipies;
		public int evolutionProgression;

		public SimAgentTypes agentType;
		public SimCharacterClassTypes classType;
		public SimItemAffinityTypes affinityType;

		public SimItemAffinityTypes talismanSlot_1;
		public SimItemAffinityTypes talismanSlot_2;
		public SimItemAffinityTypes talismanSlot_3;
		public SimItemAffinityTypes talismanSlot_4;
		public SimItemAffinityTypes talismanSlot_5;
		public SimItemAffinityTypes talismanSlot_6;

		public SimItemUpgradeableDefinition(SimDataTypes type) : base(type)
		{
		}

		public SimItemUpgradeableDefinition(SimDataTypes type, SimItemUpgradeableDefinition template) : base(type, template)
		{
			level = template.level;
			growthCurve = template.growthCurve;
			evolutionRecipies = template.evolutionRecipies;
			evolutionProgression = template.evolutionProgression;
			agentType = template.agentType;
			classType = template.classType;
			affinityType = template.affinityType;
		}

		[Exclude]
		public virtual SimGrowthCurveDefinition GrowthCurve
		{
			get { return null; }
		}

		[Exclude]
		public virtual SimGrowthCurveDefinition RankDefinition
		{
			get { return null; }
		}

		// The definition this item becomes when evolved, of the same data type.
		[Exclude]
		public SimItemUpgradeableDefinition EvolutionProgression
		{
			get
			{
				// An id of zero or below means there is no next stage. The lookup uses this
				// definition's own dataType, so the next stage is found among the same kind of
				// items. An object of another class gives null through the as cast.
				if (evolutionProgression <= 0 || DataManager == null)
				{
					return null;
				}
				SimTunableObject next = null;
				DataManager.GetAllTunableObjectsOfType(dataType).TryGetValue(evolutionProgression, out next);
				return next as SimItemUpgradeableDefinition;
			}
		}
	}
}

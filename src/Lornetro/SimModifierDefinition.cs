using System;
using common.x.tinyjson;
using GARLETOR;

namespace Lornetro
{
	// A battle modifier of a quest or arena: one stat (domain) of one side (target), changed by op with a fixed-point value.
	[Serializable]
	public class SimModifierDefinition : SimItemDefinition
	{
		// The stats a modifier changes, in the order of SimModifierDomain.
		public enum TypesOfModifier
		{
			HPModifier = SimModifierDomain.HP,
			APModifier = SimModifierDomain.AP,
			MagicResistModifier = SimModifierDomain.MR,
			SpModifier = SimModifierDomain.SP,
			AttackModifier = SimModifierDomain.ATK,
			DefenseModifier = SimModifierDomain.DEF,
		}

		// Whose modifiers: a battle's, or the player's own (kept as the data version 1 of the modifiers).
		public enum Type
		{
			Battle,
			Player,
		}

		public SimModifierTarget target;
		public SimModifierDomain domain;
		public SimModifierOp op;
		public int rawValue;

		public SimModifierDefinition() : base(SimDataTypes.Modifier)
		{
		}

		[Exclude]
		public fpInt32 Value
		{
			get
			{
				fpInt32 value = new fpInt32();
				value.Deserialize(rawValue);
				return value;
			}
		}
	}
}

using TalviNia;
using System;

namespace Lornetro
{
	
	[Serializable]
	public class SimCostumeDefinition : SimTunableObject
	{
		public string scriptableObjectName;
		public int lootValue;
		public string sellTable;
		public Type type;

		// The body part a costume is worn on (each has its own costume slot).
		public enum Type
		{
			Head,
			Torso,
			Arms,
			Legs,
		}
		
		public SimCostumeDefinition () : base (SimDataTypes.Costumes) {}
	}
}

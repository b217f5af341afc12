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
		
		public SimCostumeDefinition () : base (SimDataTypes.Costumes) {}
	}
}

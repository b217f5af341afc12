using System;

namespace Lornetro
{
	// A value per level (or per rank), read from the growth curve and rank data files.
	[Serializable]
	public class SimGrowthCurveDefinition : SimTunableObject
	{
		public int[] Data = new int[0];

		public SimGrowthCurveDefinition() : base(SimDataTypes.CharacterCurve)
		{
		}
	}
}

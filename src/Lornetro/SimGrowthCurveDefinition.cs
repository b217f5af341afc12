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

		public SimGrowthCurveDefinition(SimDataTypes type) : base(type)
		{
		}

		public int GetValue(int index)
		{
			if (Data == null || Data.Length == 0)
			{
				return 0;
			}
			return Data[Math.Max(0, Math.Min(index, Data.Length - 1))];
		}
	}
}

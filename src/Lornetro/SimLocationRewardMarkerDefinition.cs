using System;

namespace Lornetro
{
	// Marks the reward item a quest gives on the world map.
	[Serializable]
	public class SimLocationRewardMarkerDefinition : SimTunableObject
	{
		public int questId;
		public int itemDefId;

		public SimLocationRewardMarkerDefinition() : base(SimDataTypes.LocationRewardMarker)
		{
		}
	}
}

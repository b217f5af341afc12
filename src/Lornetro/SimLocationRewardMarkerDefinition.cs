using System;

namespace Lornetro
{
	// Marks on the world map, at a location, the reward item a quest gives.
	[Serializable]
	public class SimLocationRewardMarkerDefinition : SimTunableObject
	{
		public int questId;
		public int locationId;
		public int itemDefId;

		public SimLocationRewardMarkerDefinition() : base(SimDataTypes.LocationRewardMarker)
		{
		}
	}
}

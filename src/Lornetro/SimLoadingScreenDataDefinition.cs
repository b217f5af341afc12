using System;

namespace Lornetro
{
	// A loading screen picture: when it may show (requirement and quest ids), its image and text, or a character (item_id).
	[Serializable]
	public class SimLoadingScreenDataDefinition : SimTunableObject
	{
		public string requirement;
		public string questIdValues;
		public int item_id;
		public string image;
		public float aspectRatio = 1f;
		public string locId;

		public SimLoadingScreenDataDefinition() : base(SimDataTypes.LoadingScreenData)
		{
		}
	}
}

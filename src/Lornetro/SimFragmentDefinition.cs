using System;
using System.Collections.Generic;
using common.x.tinyjson;

namespace Lornetro
{
	// Fragments of an item: quantityRequired of them make the item itemDefId; convertPercent of a fragment can be converted.
	[Serializable]
	public class SimFragmentDefinition : SimItemDefinition
	{
		public int itemDefId;
		public int quantityRequired;
		public int itemQuantityRedeemed;
		public int convertPercent;
		public bool alwaysVisible;
		public string sourceLocIds;

		public SimFragmentDefinition() : base(SimDataTypes.Fragments)
		{
		}

		// The localisation ids of the places the fragment drops, written in the data separated by ';'.
		[Exclude]
		public List<string> SourceLocIds
		{
			get
			{
				List<string> ids = new List<string>();
				if (string.IsNullOrEmpty(sourceLocIds))
				{
					return ids;
				}
				foreach (string id in sourceLocIds.Split(';'))
				{
					if (id.Trim().Length > 0)
					{
						ids.Add(id.Trim());
					}
				}
				return ids;
			}
		}
	}
}

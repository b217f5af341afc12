using System;
using System.Collections.Generic;
using common.x.tinyjson;

namespace Lornetro
{
	// What a location or quest is known to drop, for the drop info popup: the item ids, resolved to definitions.
	[Serializable]
	public class SimDropInfoDefinition : SimTunableObject
	{
		public int[] itemIds = new int[0];

		public SimDropInfoDefinition() : base(SimDataTypes.DropInfo)
		{
		}

		[Exclude]
		public List<int> Items
		{
			get { return new List<int>(itemIds); }
		}

		[Exclude]
		public List<SimItemDefinition> ReferenceItems
		{
			get
			{
				List<SimItemDefinition> items = new List<SimItemDefinition>(itemIds.Length);
				for (int i = 0; i < itemIds.Length; i++)
				{
					items.Add(DataManager != null ? DataManager.GetDatabaseSimItemDefinition(itemIds[i]) : null);
				}
				return items;
			}
		}
	}
}

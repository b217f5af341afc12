using System.Collections.Generic;
using UnityEngine;

namespace TalviNia.Store
{
	// Instantiates a tile under the container for each purchase item, with the prefab and
	// store item script the callback picks, and sets the script up with its item.
	public static class Populator
	{
		public delegate void PopulateCallback(PurchaseItem item, out GameObject prefab, out System.Type script);

		public static List<UIStoreItem> Populate(GameObject containerTarget, List<PurchaseItem> purchaseItems, PopulateCallback callback)
		{
			var tiles = new List<UIStoreItem>();
			foreach (PurchaseItem item in purchaseItems)
			{
				GameObject prefab;
				System.Type script;
				callback(item, out prefab, out script);
				if (prefab == null || script == null)
				{
					continue;
				}

				GameObject tile = Object.Instantiate(prefab);
				tile.transform.parent = containerTarget.transform;
				tile.transform.localScale = Vector3.one;
				tile.SetActive(true);

				UIStoreItem storeItem = tile.GetComponent(script) as UIStoreItem;
				if (storeItem == null)
				{
					storeItem = tile.AddComponent(script) as UIStoreItem;
				}
				storeItem.Setup(item);
				tiles.Add(storeItem);
			}
			return tiles;
		}
	}
}

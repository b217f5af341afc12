using System.Collections.Generic;
using UnityEngine;

namespace TalviNia.Store
{
	// Fills a store container with one tile per purchase item.
	public interface IStorePopulator
	{
		void PopulateFrom(GameObject containerTarget, PurchaseCatalog purchaseCatalog);

		void PopulateFrom(GameObject containerTarget, List<PurchaseItem> purchaseItems);
	}
}

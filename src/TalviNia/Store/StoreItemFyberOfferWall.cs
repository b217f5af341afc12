/*
 * Store tile whose Setup keeps its purchase item and the meta data dictionary that the base
 * Decorate fills and shows through its decorators.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalviNia.Store
{
	public class StoreItemFyberOfferWall : UIStoreItem
	{
		protected PurchaseItem purchaseItem;
		protected Dictionary<string, object> metaData;

		public List<UIDecorator> decorators;

		public override void Setup(PurchaseItem purchaseItem)
		{
			this.purchaseItem = purchaseItem;
			this.metaData = Decorate(purchaseItem, decorators);
		}
	}
}

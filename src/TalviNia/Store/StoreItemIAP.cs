using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

namespace TalviNia.Store
{
	public class StoreItemIAP : UIStoreItem
	{
		protected PurchaseItem purchaseItem;
		protected Dictionary<string, object> metaData;

		public List<UIDecorator> decorators;

		public override void Setup(PurchaseItem purchaseItem)
		{
			this.purchaseItem = purchaseItem;
			this.metaData = JsonReader.Deserialize<Dictionary<string, object>>(purchaseItem.metaData) ?? new Dictionary<string, object>();
			this.metaData["purchaseItem"] = purchaseItem;
			this.metaData["PurchaseItem"] = purchaseItem;
			if (decorators != null)
			{
				foreach (var decorator in decorators)
				{
					decorator.enabled = true;
					decorator.Decorate(metaData);
				}
			}
		}
	}
}

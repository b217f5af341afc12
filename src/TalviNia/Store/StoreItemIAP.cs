/*
 * Store tile for an in-app purchase. Setup decorates it, and the tagged buy button hands its item
 * to IAPManager.
 */
using System.Collections.Generic;
using UnityEngine;
using TalviNia.Tags;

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
			this.metaData = Decorate(purchaseItem, decorators);
		}

		/// <summary>
		/// RagTagButton binds the click to the object tagged "Buy Button". Setup must run first, or
		/// a null item is passed on.
		/// </summary>
		[RagTagButton("Buy Button")]
		public void OnBuyButtonClick()
		{
			IAPManager.Instance.Purchase(purchaseItem);
		}
	}
}

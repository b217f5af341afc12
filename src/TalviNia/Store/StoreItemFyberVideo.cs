/*
 * Setup stores the item and the decorated meta data. A static counter is shared by all tiles of
 * this kind.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalviNia.Store
{
	// A store tile that offers a rewarded video.
	public class StoreItemFyberVideo : UIStoreItem
	{
		/// <summary>
		/// Shared by every instance; ResetStaticVariables sets it back to zero.
		/// </summary>
		private static int videosWatched;

		protected PurchaseItem purchaseItem;
		protected Dictionary<string, object> metaData;

		public List<UIDecorator> decorators;

		public static void ResetStaticVariables()
		{
			videosWatched = 0;
		}

		public override void Setup(PurchaseItem purchaseItem)
		{
			this.purchaseItem = purchaseItem;
			this.metaData = Decorate(purchaseItem, decorators);
		}
	}
}

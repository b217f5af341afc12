using online.common.services.iap;

namespace TalviNia.Store
{
	// Class: PurchaseItem
	//
	// An item of a store catalog as the store shows and sells it: its product
	// (sku), the item transaction it grants, its price in the store's currency
	// and any limit on how often it may be bought.
	//
	public class PurchaseItem
	{
		// Keys of the metadata the store tiles and purchase popups hand to their decorators.
		public static class MetaKey
		{
			public const string PURCHASE_ITEM = "purchaseItem";
			public const string RESULT = "Result";
			public const string RIBBON_COLOR = "RibbonColor";

			public static void ResetStaticVariables()
			{
			}
		}

		public string sku;
		public string name;
		public string catalog;
		public long itemTx_id = -1;
		public int quantity = 1;
		public string metaData;
		public string cmsImageName;
		public string cookie;
		public decimal localizedPrice;
		public float priceInLocalCurrency;
		public string localizedPriceString;
		public PurchaseRestriction purchaseRestriction;

		public PurchaseItem()
		{
		}

		public PurchaseItem(PurchaseItemTxDTO dto)
		{
			sku = dto.productId;
			name = dto.productId;
			catalog = dto.catalogName;
			itemTx_id = dto.itemTx_id;
			quantity = dto.qty;
			metaData = dto.meta;
			cmsImageName = dto.cmsImageName;
			cookie = dto.offerToken;
			purchaseRestriction = dto.PurchaseRestriction;
		}

		// Whether the item has been bought as often as its period allows.
		public bool PurchaseIsRestricted()
		{
			if (purchaseRestriction == null || purchaseRestriction.MaxPurchasesPerPeriod <= 0)
			{
				return false;
			}
			return purchaseRestriction.PurchasesThisPeriod.GetValueOrDefault() >= purchaseRestriction.MaxPurchasesPerPeriod;
		}
	}
}

// Stand-in for Unibill's Unibill.PurchasableItem: a product of the billing configuration.
namespace Unibill
{
	public class PurchasableItem
	{
		public PurchasableItem(string id, PurchaseType purchaseType)
		{
			Id = id;
			PurchaseType = purchaseType;
		}

		public string Id { get; private set; }

		public PurchaseType PurchaseType { get; private set; }

		public bool AvailableToPurchase { get; private set; }

		public string localizedPriceString { get; private set; }

		public static class Writer
		{
			public static void setAvailable(PurchasableItem item, bool available)
			{
				item.AvailableToPurchase = available;
			}

			public static void setLocalizedPrice(PurchasableItem item, string price)
			{
				item.localizedPriceString = price;
			}
		}
	}
}

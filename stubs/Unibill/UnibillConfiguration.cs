// Stand-in for Unibill's Unibill.Impl.UnibillConfiguration: the products on sale.
using System.Collections.Generic;

namespace Unibill.Impl
{
	public class UnibillConfiguration
	{
		public UnibillConfiguration(IEnumerable<PurchasableItem> items)
		{
			AllPurchasableItems = new List<PurchasableItem>(items);
		}

		public List<PurchasableItem> AllPurchasableItems { get; private set; }
	}
}

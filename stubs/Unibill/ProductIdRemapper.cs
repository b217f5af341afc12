// Stand-in for Unibill's Unibill.Impl.ProductIdRemapper: products are found by their id, which is the same on every platform here.
using System.Linq;

namespace Unibill.Impl
{
	public class ProductIdRemapper
	{
		private readonly UnibillConfiguration config;

		public ProductIdRemapper(UnibillConfiguration config)
		{
			this.config = config;
		}

		public PurchasableItem getPurchasableItemFromPlatformSpecificId(string platformSpecificId)
		{
			return config.AllPurchasableItems.FirstOrDefault(item => item.Id == platformSpecificId);
		}
	}
}

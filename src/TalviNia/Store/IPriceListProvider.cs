/*
 * Looks up the price string shown for a product, given its product id.
 */
using online.common.services.iap;

namespace TalviNia.Store
{
	public interface IPriceListProvider
	{
		string GetLocalizedPrice(string productId);
	}
}

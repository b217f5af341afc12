using online.common.services.iap;

namespace TalviNia.Store
{
	public interface IPriceListProvider
	{
		PurchasePriceDTO GetPrice(string productId);
		PurchasePriceDTO[] GetPurchasePriceDTOs();
		string GetLocalizedPrice(string productId);
		string GetISOCurrencySymbol(string productId);
		bool ProductIdExists(string productId);
	}
}

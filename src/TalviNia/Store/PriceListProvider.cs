using Unibill.Impl;
using TalviNia.Store;
using System.Linq;
using System.Globalization;
using online.common.services.iap;

namespace TalviNia.Store
{
public class PriceListProvider : IPriceListProvider {

	/// <summary>
	/// Stores the list of provided purchase prices. 
	/// </summary>
	private PurchasePriceDTO[] _purchasePrices;

	public PriceListProvider(PurchasePriceDTO[] purchasePrices) {
		if (purchasePrices == null || purchasePrices.Length == 0) {
			return;
		}
		_purchasePrices = purchasePrices;
	}
	
	#region IPriceListProvider implementation

	/// <summary>
	/// Returns the purchase price to the product id. 
	/// Can be null if the product id was not found.
	/// </summary>
	/// <returns>The purchase price.</returns>
	/// <param name="productId">Product identifier.</param>
	public PurchasePriceDTO GetPrice(string productId) {
		PurchasePriceDTO purchase = _purchasePrices == null ? null : _purchasePrices.Where (x => x.Sku == productId).FirstOrDefault ();
		if (purchase == null) {
			GARLETORDebug.LogError ("[UnibillPriceListProvider.GetLocalizedPrice] product id not found: " + productId);
		}
		return purchase;
	}

	public PurchasePriceDTO[] GetPurchasePriceDTOs() {
		return _purchasePrices;
	}

	public string GetLocalizedPrice(string productId) {
		PurchasePriceDTO purchase = GetPrice (productId);
		if (purchase == null) {
			GARLETORDebug.LogError ("[UnibillPriceListProvider.GetLocalizedPrice] product id not found: " + productId + " Will return null for the localization.");
			return null;
		}
		//We use as default the number format info that the system provides.
		var info = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
		string currencySymbol;
		//In case we find a known currency symbol, this one is taken. 
		if (CurrencyTools.TryGetCurrencySymbol (purchase.Currency, out currencySymbol)) {
			info.CurrencySymbol = currencySymbol;
		}
		return purchase.Price.ToString ("C",info);
	}

	public string GetISOCurrencySymbol(string productId) {
		PurchasePriceDTO purchase = GetPrice (productId);
		return purchase == null ? null : purchase.Currency;
	}

	public bool ProductIdExists(string productId) {
		return GetPrice (productId) != null;
	}
	
	#endregion


	
}
}

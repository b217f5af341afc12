using System;

namespace TalviNia.Store
{
	// Buys a store item with virtual currency and reports how it went.
	public interface IVCPurchaseProvider
	{
		bool HasSufficientFunds(PurchaseItem purchaseItem);
		void PurchaseVCItem(PurchaseItem purchaseItem, Action<VCPurchaseProviderResult> onPurchaseComplete);
	}
}

using TalviNia.Store;

namespace Unibill.Impl
{
	public interface IBillingService
	{
		void initialise(IBillingServiceCallback callback);
		void purchase(PurchaseItem item, string developerPayload);
		void restoreTransactions();
		bool hasReceipt(string forItem);
		string getReceipt(string forItem);
		void onProductListReceived(string productListString);
		void finishTransaction(string transactionId);
	}
}

// Stand-in for Unibill's Unibill.Impl.IBillingServiceCallback: what a billing service reports back.
namespace Unibill.Impl
{
	public interface IBillingServiceCallback
	{
		void onSetupComplete(bool successful);

		void onPurchaseSucceeded(string platformSpecificId, string receipt, string transactionId);

		void onPurchaseCancelledEvent(string item);

		void onPurchaseReceiptRetrieved(string platformSpecificId, string receipt);

		void onTransactionsRestoredSuccess();

		void logError(UnibillError error);
	}
}

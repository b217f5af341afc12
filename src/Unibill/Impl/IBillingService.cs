/*
 * A billing backend: it is initialised with a callback object, and it buys an item with a
 * developer payload.
 */
using TalviNia.Store;

namespace Unibill.Impl
{
	public interface IBillingService
	{
		void initialise(IBillingServiceCallback callback);
		void purchase(PurchaseItem item, string developerPayload);
	}
}

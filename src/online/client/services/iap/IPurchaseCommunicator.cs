/*
 * Declares one request that cancels a pending purchase, identified by an order id and a platform
 * user id.
 */
using online.client.bootstrap;
using online.common.services.iap;

namespace online.client.services.iap
{
    public interface IPurchaseCommunicator
    {
        IServiceRequest<CancelPendingPurchaseResponse> CancelPendingPurchase(string orderId, string platformUserId);
    }
}

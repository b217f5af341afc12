/*
 * Declares an in-app purchase client. One Start overload applies a start response the caller
 * already has, and the other issues the start request. The remaining methods issue purchase
 * verification, escrow claims and catalog fetches as typed service requests.
 */
using System;
using online.client.bootstrap;
using online.common.services.iap;

namespace online.client.services.iap
{
    public interface IIapClient
    {
        void Start(StartIapSystemResponse resp);

        IServiceRequest<StartIapSystemResponse> Start(StartIapSystemRequest request);

        IServiceRequest<VerifyPurchaseResponse> VerifyPurchase(PurchaseRequest[] requests);

        IServiceRequest<VerifyVCPurchaseResponse> VerifyVCPurchase(VCPurchaseRequest[] requests);

        IServiceRequest<ClaimEscrowRewardsResponse> ClaimAllEscrowRewards();

        [Obsolete("Deprecated in favor of caching version that uses CatalogUID[]. This version will always result in cache misses.")]
        IServiceRequest<GetCatalogsResponse> RefreshCatalogs(string[] names);

        IServiceRequest<GetCatalogsResponse> RefreshCatalogs(CatalogUID[] names);
    }
}

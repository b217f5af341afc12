/*
 * Declares product-key requests for listing products, listing past redemptions and redeeming a key
 * string, each one a typed service request.
 */
using online.client.bootstrap;
using online.common.services.productkey;

namespace online.client.services.productkey
{
    public interface IProductKeyClient
    {
        IServiceRequest<GetProductsResponse> GetProducts();

        IServiceRequest<GetProductKeyRedemptionsResponse> GetProductKeyRedemptions();

        IServiceRequest<RedeemProductKeyResponse> RedeemProductKey(string prodKey);
    }
}

/*
 * Lists products and the user's product key redemptions, and redeems a key. A successful
 * redemption hands its item transaction output to the item client, so the cached items take the
 * granted changes without a new start.
 */
using online.client.bootstrap;
using online.client.services.itemtx;
using online.common.services.productkey;

namespace online.client.services.productkey
{
	public class ProductKeyClient : AbstractServiceClient, IProductKeyClient
	{
		private readonly ItemTxClient _itemTxClient;

		public ProductKeyClient(RequestFactory requestFactory, ItemTxClient itemTxClient)
			: base(requestFactory)
		{
			_itemTxClient = itemTxClient;
		}

		public IServiceRequest<GetProductsResponse> GetProducts()
		{
			return CreateGetServiceRequest<GetProductsRequest, GetProductsResponse>();
		}

		public IServiceRequest<GetProductKeyRedemptionsResponse> GetProductKeyRedemptions()
		{
			return CreateGetServiceRequest<GetProductKeyRedemptionsRequest, GetProductKeyRedemptionsResponse>();
		}

		public IServiceRequest<RedeemProductKeyResponse> RedeemProductKey(string prodKey)
		{
			return CreatePostServiceRequest<RedeemProductKeyRequest, RedeemProductKeyResponse>()
				.WithPostBody(new RedeemProductKeyRequest { productKey = prodKey })
				.WithSuccessHandler(resp =>
				{
					// Any other result, a null response or a missing item client leaves the cached
					// items unchanged.
					if (resp != null && resp.result == RedeemProductKeyResponse.Result.Success && _itemTxClient != null)
					{
						_itemTxClient.UpdateUserCache(resp.itemTxOutput);
					}
				});
		}
	}
}

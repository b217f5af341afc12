using System;
using System.Collections.Generic;
using online.client.bootstrap;
using online.common.services.iap;

namespace online.client.services.iap
{
	/// <summary>
	/// In-app purchases: the store's catalogs and items, verification of virtual-currency
	/// purchases, escrowed rewards, and the signing data of watch-ad claims.
	/// </summary>
	public class IapClient : AbstractServiceClient, IIapClient
	{
		/// <summary>
		/// The client half of the key that signs watch-ad claims (base64); the server sends the other.
		/// </summary>
		public readonly string SECRET = Convert.ToBase64String(new byte[16]);

		private readonly Dictionary<string, CatalogUID> _catalogs = new Dictionary<string, CatalogUID>();

		public IapClient(RequestFactory requestFactory)
			: base(requestFactory)
		{
			DataSecret = SECRET;
		}

		public StartIapSystemResponse LastStartResponse { get; private set; }

		public string DataSecret { get; private set; }

		public long DataNonce { get; private set; }

		public int UntrustedExpiration { get; private set; }

		public void Start(StartIapSystemResponse resp)
		{
			if (resp == null)
			{
				return;
			}
			LastStartResponse = resp;
			if (!string.IsNullOrEmpty(resp.dataSignature))
			{
				DataSecret = resp.dataSignature;
			}
			DataNonce = resp.watchAdCount;
		}

		public IServiceRequest<StartIapSystemResponse> Start(StartIapSystemRequest request)
		{
			return CreatePostServiceRequest<StartIapSystemRequest, StartIapSystemResponse>()
				.WithPostBody(request)
				.WithSuccessHandler(Start);
		}

		public IServiceRequest<VerifyVCPurchaseResponse> VerifyVCPurchase(VCPurchaseRequest[] requests)
		{
			return CreatePostServiceRequest<VerifyVCPurchaseRequest, VerifyVCPurchaseResponse>()
				.WithPostBody(new VerifyVCPurchaseRequest { requests = requests });
		}

		public IServiceRequest<ClaimEscrowRewardsResponse> ClaimAllEscrowRewards()
		{
			return CreatePostServiceRequest<ClaimEscrowRewardsRequest, ClaimEscrowRewardsResponse>()
				.WithPostBody(new ClaimEscrowRewardsRequest());
		}

		[Obsolete("Deprecated in favor of caching version that uses CatalogUID[]. This version will always result in cache misses.")]
		public IServiceRequest<GetCatalogsResponse> RefreshCatalogs(string[] names)
		{
			CatalogUID[] catalogs = new CatalogUID[names == null ? 0 : names.Length];
			for (int i = 0; i < catalogs.Length; i++)
			{
				catalogs[i] = new CatalogUID { name = names[i] };
			}
			return RefreshCatalogs(catalogs);
		}

		public IServiceRequest<GetCatalogsResponse> RefreshCatalogs(CatalogUID[] names)
		{
			return CreatePostServiceRequest<GetCatalogsRequest, GetCatalogsResponse>()
				.WithPostBody(new GetCatalogsRequest { catalogs = names })
				.WithSuccessHandler(resp =>
				{
					foreach (CatalogUID catalog in names ?? new CatalogUID[0])
					{
						if (catalog != null && catalog.name != null)
						{
							_catalogs[catalog.name] = catalog;
						}
					}
				});
		}

		/// <summary>
		/// Takes the server's answer to a watch-ad claim: the next secret and until when it holds.
		/// </summary>
		public void UpdateUntrustedInfo(string dataSecret, int expiration)
		{
			DataSecret = dataSecret;
			UntrustedExpiration = expiration;
			DataNonce++;
		}
	}
}

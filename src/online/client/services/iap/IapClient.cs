using System;
using System.Collections.Generic;
using online.client.bootstrap;
using online.common.services.iap;
using UnityEngine;

namespace online.client.services.iap
{
	/// <summary>
	/// In-app purchases: the store's catalogs and items, verification of store receipts and of
	/// virtual-currency purchases, escrowed rewards, and the signing data of watch-ad claims.
	/// </summary>
	public class IapClient : AbstractServiceClient, IIapClient
	{
		/// <summary>
		/// The client half of the key that signs watch-ad claims (base64); the server sends the other.
		/// This code holds no client half, so it is empty.
		/// </summary>
		public readonly string SECRET = string.Empty;

		private const string DataSecretKey = "IapClient.DataSecret";
		private const string DataNonceKey = "IapClient.DataNonce";

		private readonly Dictionary<string, CatalogUID> _catalogs = new Dictionary<string, CatalogUID>();

		public IapClient(RequestFactory requestFactory)
			: base(requestFactory)
		{
			DataSecret = PlayerPrefs.GetString(DataSecretKey, string.Empty);
			long nonce;
			long.TryParse(PlayerPrefs.GetString(DataNonceKey, "0"), out nonce);
			DataNonce = nonce;
		}

		public StartIapSystemResponse LastStartResponse { get; private set; }

		public string DataSecret { get; private set; }

		public long DataNonce { get; private set; }

		public void Start(StartIapSystemResponse resp)
		{
			if (resp == null)
			{
				return;
			}
			LastStartResponse = resp;
		}

		public IServiceRequest<StartIapSystemResponse> Start(StartIapSystemRequest request)
		{
			return CreatePostServiceRequest<StartIapSystemRequest, StartIapSystemResponse>()
				.WithPostBody(request)
				.WithSuccessHandler(Start);
		}

		public IServiceRequest<VerifyPurchaseResponse> VerifyPurchase(PurchaseRequest[] requests)
		{
			return CreatePostServiceRequest<VerifyPurchaseRequest, VerifyPurchaseResponse>()
				.WithPostBody(new VerifyPurchaseRequest { requests = requests });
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
		/// Takes the server's answer to a watch-ad claim: the next secret and its expiration, which the next claim
		/// carries as its nonce; both kept in the player prefs for the next sessions.
		/// </summary>
		public void UpdateUntrustedInfo(string dataSecret, int expiration)
		{
			DataSecret = dataSecret;
			DataNonce = expiration;
			PlayerPrefs.SetString(DataSecretKey, dataSecret);
			PlayerPrefs.SetString(DataNonceKey, expiration.ToString());
			PlayerPrefs.Save();
		}
	}
}

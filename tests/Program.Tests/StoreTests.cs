using System.Collections.Generic;
using Lornetro.Store;
using online.client.bootstrap;
using online.client.services.iap;
using online.common;
using online.common.services.iap;
using Unibill;
using Unibill.Impl;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	public class StoreTests
	{
		[Fact]
		public void PurchaseWithoutAVerifiedReceiptGrantsNothing()
		{
			var config = new UnibillConfiguration(new[] { new PurchasableItem("gems_100", PurchaseType.Consumable) });
			var billing = new UnityEditorBillingService(config, new ProductIdRemapper(config));
			UnityHttpProvider http = new GameObject("http").AddComponent<UnityHttpProvider>();
			var factory = new RequestFactory("device-1", ClientType.Android, "1.2.3",
				"http://127.0.0.1:9/blackcomb-backend-service", http, null, UseHttps.Url, null, null);
			var start = new StartIapSystemResponse
			{
				storeCatalogName = "store",
				purchaseItems = new[] { new PurchaseItemTxDTO { productId = "gems_100", itemTx_id = 7, qty = 1, isVisible = true,
					PurchasePrice = new PurchasePriceDTO { Sku = "gems_100", Price = 0.99f, Currency = "USD" } } }
			};
			var transactions = new List<Transaction>();
			int successes = 0, failures = 0;
			BlackcombPurchaseHandler.ResetStaticVariables();
			BlackcombPurchaseHandler.OnPurchaseSuccess += () => successes++;
			BlackcombPurchaseHandler.OnPurchaseFailure += () => failures++;

			IAPManager manager = new GameObject("iap").AddComponent<IAPManager>();
			manager.Initialize(new IapClient(factory), transactions.Add, BlackcombPurchaseHandler.HandlePurchaseSuccess,
				BlackcombPurchaseHandler.HandlePurchaseFailure, state => { }, start, null,
				IAPManager.OnPurchaseCallbackState.Process, null, billing);
			manager.Purchase(manager.GetPurchaseCatalog("store").purchaseItems[0]);

			Assert.True(billing.purchaseCalled);
			Assert.Equal(0, successes);
			Assert.Equal(1, failures);
			Assert.NotEqual(PurchaseResult.Result.SUCCESS, Assert.Single(transactions).result);
		}
	}
}

using System.Collections.Generic;
using System.Linq;
using Lornetro.Store;
using online.common.services.iap;
using TalviNia.Store;
using Unibill;
using Unibill.Impl;
using Xunit;

namespace Program.Tests
{
	public class StoreTests
	{
		// A real-money purchase through the IAP manager as the login flow starts it (no billing service given: Unibill's
		// billing front), against the server stand-in's receipt check.
		[Fact]
		public void RealMoneyPurchaseIsGrantedOnlyWhenPaidAndItsStoreReceiptIsVerified()
		{
			using (StandInGame game = new StandInGame())
			{
				Singleton<IAPManager>.Destroy();
				Unibiller.ResetStaticVariables();
				BlackcombPurchaseHandler.ResetStaticVariables();
				game.Server.IapProducts["gems_100"] = new long[] { 3003, 100 };
				var start = new StartIapSystemResponse
				{
					storeCatalogName = "store",
					purchaseItems = new[] { new PurchaseItemTxDTO { productId = "gems_100", itemTx_id = 7, qty = 1, isVisible = true,
						PurchasePrice = new PurchasePriceDTO { Sku = "gems_100", Price = 0.99f, Currency = "USD" } } }
				};
				var transactions = new List<Transaction>();
				int successes = 0;
				BlackcombPurchaseHandler.OnPurchaseSuccess += () => successes++;
				IAPManager manager = Singleton<IAPManager>.Instance;
				manager.Initialize(game.Client.IapClient, t => { PurchaseHandler.HandlePurchase(t); transactions.Add(t); },
					BlackcombPurchaseHandler.HandlePurchaseSuccess, BlackcombPurchaseHandler.HandlePurchaseFailure, state => { }, start,
					game.Client.ItemTxClient, IAPManager.OnPurchaseCallbackState.Process, null, null);
				PurchaseItem gems = manager.GetPurchaseCatalog("store").purchaseItems[0];
				long serverPremium = game.Server.Player.Items.Where(i => i.itemDef_id == 3003).Sum(i => i.quantity);

				manager.Purchase(gems);
				Assert.Equal(PurchaseResult.CANCELED_TRANSACTION, Assert.Single(transactions).result);
				Assert.DoesNotContain(game.Server.Requests, r => r.EndsWith("/iap/verify"));

				Unibiller.Pay("gems_100");
				manager.Purchase(gems);
				StandInGame.RunUntil(() => transactions.Count == 2);
				Assert.Equal(PurchaseResult.Result.SUCCESS, transactions[1].result);
				Assert.Equal(1, successes);
				Assert.Equal(serverPremium + 100, game.Server.Player.Items.Where(i => i.itemDef_id == 3003).Sum(i => i.quantity));
				Assert.Equal(serverPremium + 100, game.Client.ItemTxClient.GetItemDefQuantity(3003));

				// The editor's billing service pays everything, but its receipts are not the store's.
				var config = new UnibillConfiguration(new[] { new PurchasableItem("gems_100", PurchaseType.Consumable) });
				manager.Initialize(game.Client.IapClient, transactions.Add, BlackcombPurchaseHandler.HandlePurchaseSuccess,
					BlackcombPurchaseHandler.HandlePurchaseFailure, state => { }, start, game.Client.ItemTxClient,
					IAPManager.OnPurchaseCallbackState.Process, null, new UnityEditorBillingService(config, new ProductIdRemapper(config)));
				manager.Purchase(manager.GetPurchaseCatalog("store").purchaseItems[0]);
				StandInGame.RunUntil(() => transactions.Count == 3);
				Assert.Equal(PurchaseResult.Result.INVALID_RECEIPT, transactions[2].result);
				Assert.Equal(1, successes);
				Assert.Equal(serverPremium + 100, game.Server.Player.Items.Where(i => i.itemDef_id == 3003).Sum(i => i.quantity));
			}
		}
	}
}

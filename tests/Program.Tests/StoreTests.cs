/*
 * Runs the store through the same setup as the login flow and then checks each kind of purchase
 * against both the server's records and the client's cache. The operators' switches are read from
 * LeanplumManager variables. They shape both the start request and the expected store tabs. The
 * start response is cached in the item-transaction client and then handed to IAPManager. Purchases
 * then run in sequence, and later steps reuse the results of earlier ones: the before snapshot,
 * the gold transaction's parameters and the premium count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using blackcomb.client.services;
using blackcomb.common.services;
using blackcomb.common.services.inventory;
using Lornetro.Store;
using online.client.cache;
using online.common.services.iap;
using online.common.services.photon;
using TalviNia.Analytics;
using TalviNia.Store;
using TalviNia.Tags;
using Unibill;
using Unibill.Impl;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	/// <summary>
	/// Holds a single test, because each store step depends on the state the previous step left.
	/// </summary>
	public class StoreTests
	{
		// The store as the login flow starts it: the catalogs the operators' switches name, from the server's start; a
		// virtual-currency item bought as its tile buys it; a real-money one through Unibill's billing front, granted only
		// when paid and its store receipt is verified.
		[Fact]
		public void StoreSellsTheStartsCatalogsForCurrencyAndRealMoneyOnlyOncePaidAndVerified()
		{
			using (StandInGame game = new StandInGame())
			{
				// Static and singleton state is cleared before anything is initialised, so no
				// earlier test's screens, handlers or billing state remain.
				ScreenManager.ResetStaticVariables();
				StoreHelper.ResetStaticVariables();
				Singleton<IAPManager>.Destroy();
				Unibiller.ResetStaticVariables();
				BlackcombPurchaseHandler.ResetStaticVariables();
				LeanplumManager.ResetStaticVariables();
				Singleton<LeanplumManager>.Instance.Initialize("app", "key", "1", LeanplumManager.LeanplumMode.Production, game.Server.Player.UserId, true);
				// Turns a numeric key into the string value of the variable it names, which the
				// lines below split on commas where a list is needed.
				Func<int, string> switches = key => LeanplumManager.variables[AuthenticatePhotonClientResponse.StopAllConnections("", key)].valueString;
				BlackcombStartResponse start = StandInGame.Run(game.Client.ServicesClient.Start(new BlackcombStartRequestInput
				{
					startIapReq = IAPManager.getStartIapSystemRequest(switches(8020), switches(7667).Split(','), null, string.Empty),
					dateTimeProvider = new DateTimeProvider()
				}));
				// The start's item transactions are cached in the client.
				// GetItemTxParamsFromItemTxId and GetItemDefQuantity below read from that cache.
				game.Client.ItemTxClient.CacheItemTxData(start.startItemTxResponse);
				var transactions = new List<Transaction>();
				IAPManager manager = Singleton<IAPManager>.Instance;
				// The purchase callback both hands each transaction to PurchaseHandler and records
				// it, so transactions holds every result in order.
				manager.Initialize(game.Client.IapClient, t => { PurchaseHandler.HandlePurchase(t); transactions.Add(t); }, BlackcombPurchaseHandler.HandlePurchaseSuccess,
					BlackcombPurchaseHandler.HandlePurchaseFailure, Singleton<BlackcombLoginFlow>.Instance.HandleIAPInit, start.startIapSystemResponse,
					game.Client.ItemTxClient, IAPManager.OnPurchaseCallbackState.Process, null, null);
				string[] tabs = StoreHelper.GetStoreCatalogs();
				Assert.Equal(switches(9907).Split(','), tabs);
				Assert.Equal(switches(5770).Split(','), StoreHelper.GetPVPStoreCatalogs());
				// Sums the quantity over all of the player's server instances of an item def, so a
				// count split across several instances is compared as one total.
				Func<long, long> server = itemDefId => game.Server.Player.Items.Where(i => i.itemDef_id == itemDefId).Sum(i => i.quantity);

				// The result screen, with the labels its prefab holds.
				GameObject screen = new GameObject("VirtualCurrencyPurchaseResultScreen");
				screen.transform.SetParent(ScreenManager.Instance.transform, false);
				foreach (string tag in new[] { "Title", "Subtitle", "SuccessVFXTrigger" })
				{
					GameObject child = new GameObject(tag);
					child.transform.SetParent(screen.transform, false);
					child.AddComponent<UILabel>();
					RagTag.Add(child, tag);
				}
				screen.AddComponent<VirtualCurrencyPurchaseResultScreen>();
				UILabel title = screen.transform.Find("Title").GetComponent<UILabel>();

				PurchaseItem gold = manager.GetPurchaseCatalog(tabs[(int)RealMoneyStoreScreenTab.VirtualCurrency]).purchaseItems[0];
				var tx = game.Client.ItemTxClient.GetItemTxParamsFromItemTxId(gold.itemTx_id);
				// Single requires the gold transaction to have exactly one parameter with a
				// negative change (what is paid) and one with a positive change (what is bought).
				long paid = tx.Single(p => p.outChangeQuantity < 0).in_ItemDef_id, bought = tx.Single(p => p.outChangeQuantity > 0).in_ItemDef_id;
				// The snapshot is used for the expected values. For example, with 100
				// paid-currency before and a change of -30, the server must hold 70 afterwards.
				long[] before = { server(paid), server(bought) };
				VirtualCurrencyPurchaseFlow.Instance.ConfirmPurchaseVCItem(gold, null, new StaminaVCPurchaseProvider());
				// Waits for the result screen's title to be filled in, because the purchase
				// completes over the server call.
				StandInGame.RunUntil(() => title.text.Length > 0);
				Assert.Equal("PURCHASE_PURCHASED_HEADER", title.text);
				Assert.Equal(before[0] + tx.Single(p => p.in_ItemDef_id == paid).outChangeQuantity, server(paid));
				Assert.Equal(before[1] + tx.Single(p => p.in_ItemDef_id == bought).outChangeQuantity, server(bought));
				Assert.Equal(server(paid), game.Client.ItemTxClient.GetItemDefQuantity(paid));
				Assert.Equal(server(bought), game.Client.ItemTxClient.GetItemDefQuantity(bought));

				// Too little left: refused, the store opens on the tab that sells more of it.
				ScreenManager.Instance.PopScreen();
				// Only the client's cached instance is set to zero. The server still holds its
				// amount, so any refusal comes from the client.
				game.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(paid).quantity = 0;
				VirtualCurrencyPurchaseFlow.Instance.ConfirmPurchaseVCItem(gold, null, new StaminaVCPurchaseProvider());
				// This is checked without waiting, so the refusal sets the fail title during the
				// call. The server's count of the bought item stays at its value after the first
				// purchase.
				Assert.Equal("PURCHASE_FAIL_HEADER", title.text);
				Assert.Equal(before[1] + tx.Single(p => p.in_ItemDef_id == bought).outChangeQuantity, server(bought));

				PurchaseItem gems = manager.GetPurchaseCatalog(tabs[(int)RealMoneyStoreScreenTab.InAppPurchases]).purchaseItems[0];
				long premium = server(ItemDefIds.PREMIUM);
				// Without a payment, the purchase is expected to come back as
				// CANCELED_TRANSACTION, with a failure popup on top and no /iap/verify request
				// made.
				manager.Purchase(gems);
				Assert.Equal(PurchaseResult.CANCELED_TRANSACTION, Assert.Single(transactions).result);
				Assert.IsType<GenericPopupOne>(ScreenManager.Instance.GetTopScreen());
				Assert.DoesNotContain(game.Server.Requests, r => r.EndsWith("/iap/verify"));

				// Once Unibiller.Pay has been called for the gems' sku, the same purchase
				// completes, and both the server's premium count and the client's cache rise
				// together.
				Unibiller.Pay(gems.sku);
				manager.Purchase(gems);
				StandInGame.RunUntil(() => transactions.Count == 2);
				Assert.Equal(PurchaseResult.Result.SUCCESS, transactions[1].result);
				Assert.True(server(ItemDefIds.PREMIUM) > premium);
				Assert.Equal(server(ItemDefIds.PREMIUM), game.Client.ItemTxClient.GetItemDefQuantity(ItemDefIds.PREMIUM));

				// The editor's billing service pays everything, but its receipts are not the store's.
				premium = server(ItemDefIds.PREMIUM);
				var config = new UnibillConfiguration(new[] { new PurchasableItem(gems.sku, PurchaseType.Consumable) });
				// Re-initialising with the editor billing service also replaces the purchase
				// callback with a plain transactions.Add and the init callback with a no-op.
				manager.Initialize(game.Client.IapClient, transactions.Add, BlackcombPurchaseHandler.HandlePurchaseSuccess,
					BlackcombPurchaseHandler.HandlePurchaseFailure, state => { }, start.startIapSystemResponse, game.Client.ItemTxClient,
					IAPManager.OnPurchaseCallbackState.Process, null, new UnityEditorBillingService(config, new ProductIdRemapper(config)));
				manager.Purchase(manager.GetPurchaseCatalog(tabs[0]).purchaseItems[0]);
				StandInGame.RunUntil(() => transactions.Count == 3);
				// The third result is INVALID_RECEIPT, and the server's premium count is unchanged
				// from the snapshot taken just before.
				Assert.Equal(PurchaseResult.Result.INVALID_RECEIPT, transactions[2].result);
				Assert.Equal(premium, server(ItemDefIds.PREMIUM));
			}
		}
	}
}

/*
 * Checks the store and offer logic: how a populator turns a purchase catalog into tiles, when an
 * offer pack may be offered again, and how the IAP start response fills prices and PVP catalog
 * costs. Tiles are built by hand with tagged labels so their decorators have labels to fill. Each
 * IAP test rebuilds IAPManager through StartStore, which clears StoreHelper's statics and the
 * singleton before initializing it with the editor billing service. The offer test runs in an
 * OnlineSession and edits its server's player state directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using blackcomb.common.services.quest;
using common.x.systemex;
using online.client.bootstrap;
using online.client.services.iap;
using online.common;
using online.common.services.iap;
using Unibill;
using Unibill.Impl;
using TalviNia.Store;
using TalviNia.Tags;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	public class OfferTests
	{
		// A store tile prefab: the item script, and the standard decorator with its tagged title and price labels.
		static GameObject Tile<T>(string name) where T : UIStoreItem
		{
			GameObject tile = new GameObject(name);
			// The prefab stays inactive; the assertions read labels with inactive objects
			// included.
			tile.SetActive(false);
			foreach (string tag in new[] { "Title", "Current Price" })
			{
				GameObject label = new GameObject(tag);
				label.transform.SetParent(tile.transform, false);
				label.AddComponent<UILabel>();
				RagTag.Add(label, tag);
			}
			tile.AddComponent<RagTagAssembler>();
			StandardDecorator decorator = tile.AddComponent<StandardDecorator>();
			// The tile script's decorators field is set through reflection, so the decorator added
			// here is the one that fills the tile.
			typeof(T).GetField("decorators").SetValue(tile.AddComponent<T>(), new List<UIDecorator> { decorator });
			return tile;
		}

		static string Label(UIStoreItem tile, string name)
		{
			return tile.GetComponentsInChildren<UILabel>(true).Single(l => l.gameObject.name == name).text;
		}

		[Fact]
		public void StoreShowsATileOfTheRightKindForEachItemOnSale()
		{
			FrameLoop.Reset();
			StoreScreenPopulator populator = new GameObject("store").AddComponent<StoreScreenPopulator>();
			populator.storeTileIAP = Tile<StoreItemIAP>("iap");
			populator.storeTileVC = Tile<StoreItemVirtualCurrency>("vc");
			populator.storeTileIAPTimed = Tile<StoreItemIAPTimed>("timed");
			GameObject container = new GameObject("grid");

			var catalog = new PurchaseCatalog
			{
				purchaseItems = new List<PurchaseItem>
				{
					new PurchaseItem { sku = "gems_100", metaData = "{\"Title\":\"GEMS_100\"}", localizedPriceString = "$0.99" },
					new PurchaseItem { sku = "vc_stamina", quantity = 2, metaData = "{\"Title\":\"STAMINA\",\"currencyAmount\":\"30\"}" },
					new PurchaseItem { sku = "gems_weekly", metaData = "{\"Title\":\"WEEKLY\"}", localizedPriceString = "$4.99",
						purchaseRestriction = new PurchaseRestriction { RestrictionPeriod = PurchaseRestriction.WEEKLY, MaxPurchasesPerPeriod = 1, PurchasesThisPeriod = 1 } },
					new PurchaseItem { sku = "gems_flash", metaData = "{\"Title\":\"FLASH\",\"availability\":\"3600\",\"utcTrueStamp\":\"1\"}", localizedPriceString = "$1.99" }
				}
			};
			// Four items go in but three tiles are expected. The weekly item is at its limit of 1
			// purchase per week and gets no tile, and the flash item, having an availability, gets
			// the timed tile.
			populator.PopulateFrom(container, catalog);

			UIStoreItem[] tiles = container.GetComponentsInChildren<UIStoreItem>(true);
			Assert.Equal(new[] { typeof(StoreItemIAP), typeof(StoreItemVirtualCurrency), typeof(StoreItemIAPTimed) }, tiles.Select(t => t.GetType()));
			Assert.Equal(new[] { "GEMS_100", "STAMINA", "FLASH" }, tiles.Select(t => Label(t, "Title")));
			// The virtual-currency tile's expected "60" matches the item's quantity 2 times its
			// currencyAmount 30, while the IAP tiles show their localized price strings.
			Assert.Equal(new[] { "$0.99", "60", "$1.99" }, tiles.Select(t => Label(t, "Current Price")));
		}
	
		[Fact]
		public void OfferPackComesBackOnlyOnceItsRetriggerTimeHasPassed()
		{
			FrameLoop.Reset();
			using (OnlineSession session = new OnlineSession())
			{
				var offers = session.Client.OfferPackClient;
				var clock = session.Client.ServerDateTimeProvider;
				BlackcombQuestDTO cleared = new BlackcombQuestDTO { firstTimeSuccess = DateTime.UtcNow.AddMinutes(-90).ToUnixTime() };
				BlackcombQuestDTO notCleared = new BlackcombQuestDTO();

				// The quest was first cleared 90 minutes ago, which passes a retrigger time of 60
				// but not 120. A quest never cleared does not retrigger even with 0.
				Assert.True(offers.IsOfferRetriggered(clock, "STARTER_PACK", 60, cleared));
				Assert.False(offers.IsOfferRetriggered(clock, "STARTER_PACK", 120, cleared));
				Assert.False(offers.IsOfferRetriggered(clock, "STARTER_PACK", 0, notCleared));
				Assert.Null(offers.GetDateTimeValueFromEpocSec("STARTER_PACK"));

				// Updating with the pack's name records it as offered now, so right afterwards the
				// same 60 no longer passes.
				OnlineSession.Run(offers.UpdateData(new[] { "STARTER_PACK" }));
				Assert.InRange(offers.GetDateTimeValueFromEpocSec("STARTER_PACK").Value, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));
				Assert.False(offers.IsOfferRetriggered(clock, "STARTER_PACK", 60, cleared));

				// Setting the server's last-offered time to 61 minutes ago and updating with no
				// names brings that time back, and it passes 60 even for the quest that was never
				// cleared.
				session.Server.Player.LastOffered["STARTER_PACK"] = DateTime.UtcNow.AddMinutes(-61).ToUnixTime();
				OnlineSession.Run(offers.UpdateData(new string[0]));
				Assert.True(offers.IsOfferRetriggered(clock, "STARTER_PACK", 60, notCleared));
			}
		}
	
		/// <summary>
		/// Builds a catalog item priced in the given currency, with the price stored in its meta as
		/// originalValue.
		/// </summary>
		static PurchaseItemTxDTO Item(string sku, string currency, int price, int quantity = 1)
		{
			return new PurchaseItemTxDTO { productId = sku, itemTx_id = -1, qty = quantity, isVisible = true,
				meta = "{\"PURCHASE_USING\":\"" + currency + "\",\"PURCHASE_FOR\":\"item\",\"originalValue\":\"" + price + "\"}" };
		}

		// The store as the IAP system's start fills it, with the editor's billing service.
		static IAPManager StartStore(StartIapSystemResponse start)
		{
			FrameLoop.Reset();
			StoreHelper.ResetStaticVariables();
			// The singleton is destroyed so Instance below creates a fresh manager, filled only
			// from this start response.
			Singleton<IAPManager>.Destroy();
			var config = new UnibillConfiguration(new PurchasableItem[0]);
			UnityHttpProvider http = new GameObject("http").AddComponent<UnityHttpProvider>();
			var factory = new RequestFactory("device-1", ClientType.Android, "1.2.3", "http://127.0.0.1:9/blackcomb-backend-service", http, null, UseHttps.Url, null, null);
			Singleton<IAPManager>.Instance.Initialize(new IapClient(factory), t => { }, (item, result) => { }, (item, why) => { }, state => { }, start, null,
				IAPManager.OnPurchaseCallbackState.Process, null, new UnityEditorBillingService(config, new ProductIdRemapper(config)));
			return Singleton<IAPManager>.Instance;
		}

		[Fact]
		public void StoreShowsARealMoneyPriceWithTheSymbolOfItsIsoCurrency()
		{
			PurchaseItemTxDTO gems = new PurchaseItemTxDTO { productId = "gems_100", itemTx_id = -1, qty = 1, isVisible = true, meta = "{}",
				PurchasePrice = new PurchasePriceDTO { Sku = "gems_100", Price = 0.99f, Currency = "USD" } };
			IAPManager manager = StartStore(new StartIapSystemResponse { storeCatalogName = "store", purchaseItems = new[] { gems } });
			// The price of 0.99 in USD is expected as "US$0.99", with the currency symbol taken
			// from the ISO code.
			Assert.Equal("US$0.99", manager.GetPurchaseCatalog("store").purchaseItems[0].localizedPriceString);
		}

		[Fact]
		public void PvpStoreKnowsItsCheapestItemInTheTokensItSells()
		{
			var start = new StartIapSystemResponse
			{
				storeCatalogName = "store",
				purchaseItems = new[] { Item("gems_100", "gems", 1) },
				catalogsResponse = new GetCatalogsResponse
				{
					catalogs = new[]
					{
						new CatalogEntryDTO { name = "pvp_heroes", items = new[] { Item("hero_box", "arena", 120), Item("hero_shards", "arena", 40, 2), Item("gold_pile", "gold", 5) } },
						new CatalogEntryDTO { name = "pvp_gear", items = new[] { Item("gear_box", "arena", 95) } }
					}
				}
			};
			StartStore(start);

			// The catalog name missing from the start response is dropped, and the other two keep
			// their given order.
			StoreHelper.SetPVPStoreCatalogs(new[] { "pvp_heroes", "pvp_retired", "pvp_gear" });
			Assert.Equal(new[] { "pvp_heroes", "pvp_gear" }, StoreHelper.GetPVPStoreCatalogs());
			// Arena costs are 120, 40 × 2 = 80 for the two-shard item, and 95, so the lowest is
			// 80; only the gold pile is priced in gold.
			Assert.Equal(80, StoreHelper.GetLowestCostItemInCatalog(StoreHelper.GetPVPStoreCatalogs(), "arena"));
			Assert.Equal(5, StoreHelper.GetLowestCostItemInCatalog(StoreHelper.GetPVPStoreCatalogs(), "gold"));
			// The gems item belongs to the main store catalog and not to a PVP catalog, so a
			// currency with no PVP items gives 0.
			Assert.Equal(0, StoreHelper.GetLowestCostItemInCatalog(StoreHelper.GetPVPStoreCatalogs(), "gems"));
		}
	}
}

// Stand-in for the game's server: the store. The start answers the IAP system's start with the catalogs its request
// names (the store catalog and the offer catalogs, as the operators' switches name them) that the server holds; a
// catalog item's item transaction says what it costs and grants. A virtual-currency item is bought with the item
// command "ProductPurchase": its transaction spends and grants, unless the player holds too little. A real-money item's
// grant waits for a verified store receipt (/iap/verify, IapProducts).
using System.Collections.Generic;
using System.Linq;
using blackcomb.common.services.inventory;
using online.common.services.iap;
using online.common.services.itemtx;
using online.common.services.itemtx.client;
using online.common.services.photon;

namespace StandInServer
{
	public partial class GameServer
	{
		// A virtual-currency item's sku starts with the key the store gives its buyable tiles.
		private const string VcSku = AuthenticatePhotonClientResponse.MSG_014344;

		// The token a PvP store item is priced in, as the PvP store asks for it.
		private static readonly string PvpToken = AuthenticatePhotonClientResponse.StopAllConnections("★☆★✎✎✎✖◀✎◀◉◈❖◆◐◆", 6036);

		// The item transactions of the catalogs' items: id -> item definition id and quantity (spent where negative).
		public static readonly Dictionary<long, long[][]> StoreItemTxs = new Dictionary<long, long[][]>
		{
			{ 201, new[] { new[] { ItemDefIds.PREMIUM, 100L } } },
			{ 202, new[] { new[] { ItemDefIds.PREMIUM, 550L } } },
			{ 211, new[] { new[] { ItemDefIds.PREMIUM, -10L }, new[] { ItemDefIds.GOLD, 1000L } } },
			{ 221, new[] { new[] { ItemDefIds.PREMIUM, -5L }, new[] { ItemDefIds.STAMINA, 30L } } },
			{ 231, new[] { new[] { ItemDefIds.ASYNCPVPCOIN, -50L }, new[] { 120000001L, 1L } } },
			{ 241, new[] { new[] { ItemDefIds.STARTER_PACK, 1L }, new[] { ItemDefIds.PREMIUM, 300L }, new[] { ItemDefIds.GOLD, 5000L } } },
			{ 242, new[] { new[] { ItemDefIds.LEGENDARY_STARTER_PACK, 1L }, new[] { ItemDefIds.PREMIUM, 1000L }, new[] { ItemDefIds.GOLD, 20000L } } },
		};

		// The catalogs the server holds, by name: the store's tabs (in-app purchases, virtual currency, stamina), the PvP
		// store and the starter packs (named as the offer pack data names them).
		public static readonly CatalogEntryDTO[] StoreCatalogs =
		{
			StoreCatalog("store", Paid("gems_100", 201, 0.99f, "STORE_GEMS_100"), Paid("gems_550", 202, 4.99f, "STORE_GEMS_550")),
			StoreCatalog("store_vc", Vc(VcSku + "_gold_1000", 211, "STORE_GOLD_1000", "1,000 Gold", "10")),
			StoreCatalog("store_stamina", Vc(VcSku + "_stamina_30", 221, "STORE_STAMINA_30", "30 Stamina", "5")),
			StoreCatalog("pvp_store", Vc(VcSku + "_pvp_key", 231, "STORE_PVP_KEY", "Bronze Key", "50", "\"PURCHASE_USING\":\"" + PvpToken + "\",\"PURCHASE_FOR\":\"item\",\"originalValue\":\"50\",")),
			StoreCatalog("starter_pack", Pack("starter_pack", 241, 4.99f, "STARTER_PACK", 300, 5000)),
			StoreCatalog("large_starter_pack", Pack("large_starter_pack", 242, 19.99f, "LARGE_STARTER_PACK", 1000, 20000)),
		};

		private static CatalogEntryDTO StoreCatalog(string name, params PurchaseItemTxDTO[] items)
		{
			foreach (PurchaseItemTxDTO item in items)
			{
				item.catalogName = name;
			}
			return new CatalogEntryDTO { name = name, items = items, meta = "{}" };
		}

		private static PurchaseItemTxDTO Paid(string sku, long itemTx, float price, string title)
		{
			return new PurchaseItemTxDTO { id = itemTx, productId = sku, itemTx_id = itemTx, qty = 1, isVisible = true, meta = "{\"Title\":\"" + title + "\"}",
				PurchasePrice = new PurchasePriceDTO { Id = itemTx, Sku = sku, Price = price, Currency = "USD" } };
		}

		private static PurchaseItemTxDTO Vc(string sku, long itemTx, string title, string banner, string cost, string pricing = "")
		{
			return new PurchaseItemTxDTO { id = itemTx, productId = sku, itemTx_id = itemTx, qty = 1, isVisible = true,
				meta = "{" + pricing + "\"Title\":\"" + title + "\",\"Description\":\"" + title + "_DESC\",\"BannerType\":\"" + banner + "\",\"currencyAmount\":\"" + cost + "\"}" };
		}

		// A starter pack: its one item, with what it holds listed for the pack's screen.
		private static PurchaseItemTxDTO Pack(string sku, long itemTx, float price, string title, int premium, int gold)
		{
			PurchaseItemTxDTO pack = Paid(sku, itemTx, price, title);
			pack.meta = "{\"Title\":\"" + title + "\",\"validPurchases\":[{\"Title\":\"" + title + "_GEMS\",\"Quantity\":\"" + premium + "\"},{\"Title\":\"" + title + "_GOLD\",\"Quantity\":\"" + gold + "\"}]}";
			return pack;
		}

		public static IEnumerable<ItemTxDTO> StoreItemTxDtos()
		{
			return StoreItemTxs.Keys.Select(id => new ItemTxDTO { id = id, name = "store " + id });
		}

		public static IEnumerable<ItemTxParamDTO> StoreItemTxParams()
		{
			return StoreItemTxs.SelectMany(tx => tx.Value.Select((param, i) => new ItemTxParamDTO { id = tx.Key * 10 + i, itemTx_id = tx.Key, in_ItemDef_id = param[0], outChangeQuantity = (int)param[1] }));
		}

		// The IAP system's start: the store catalog and the offer catalogs asked for that the server holds; their
		// real-money items go on sale (IapProducts).
		private StartIapSystemResponse StartIap(StartIapSystemRequest request)
		{
			StartIapSystemResponse resp = new StartIapSystemResponse { Currency = "USD", catalogsResponse = new GetCatalogsResponse { catalogs = new CatalogEntryDTO[0] } };
			if (request == null)
			{
				return resp;
			}
			CatalogEntryDTO store = request.storeCatalog == null ? null : StoreCatalogs.FirstOrDefault(c => c.name == request.storeCatalog.name);
			List<CatalogEntryDTO> offers = (request.offerCatalogs ?? new CatalogUID[0]).Select(uid => StoreCatalogs.FirstOrDefault(c => c.name == uid.name)).Where(c => c != null && c != store).Distinct().ToList();
			if (store != null)
			{
				resp.storeCatalogName = store.name;
				resp.purchaseItems = store.items;
			}
			resp.catalogsResponse.catalogs = offers.ToArray();
			foreach (PurchaseItemTxDTO item in offers.Concat(new[] { store }).Where(c => c != null).SelectMany(c => c.items).Where(i => i.PurchasePrice != null))
			{
				IapProducts[item.productId] = StoreItemTxs[item.itemTx_id].SelectMany(param => param).ToArray();
			}
			return resp;
		}

		// A virtual-currency purchase of a catalog item by the item rules: null, or why it was refused.
		public static string BuyProduct(ItemRules rules, ItemTxCommandRefilStamina command)
		{
			PurchaseItemTxDTO item = StoreCatalogs.SelectMany(c => c.items).FirstOrDefault(i => i.productId == command.productId && i.PurchasePrice == null);
			if (item == null)
			{
				return ItemTxResultCodes.FAILED_INV__UNKNOWN_ITEM;
			}
			List<ItemTxParamDTO> tx = rules.Items.GetItemTxParamsFromItemTxId(item.itemTx_id);
			if (tx.Any(p => p.outChangeQuantity < 0 && rules.Items.GetItemDefQuantity(p.in_ItemDef_id) < -p.outChangeQuantity * item.qty))
			{
				return ItemTxResultCodes.FAILED_INV__NO_ITEMS;
			}
			List<ItemInstanceDTO> spent;
			ItemInstanceDTO granted;
			bool done = tx.All(p => p.outChangeQuantity < 0
				? rules.Client.Debit(p.in_ItemDef_id, -p.outChangeQuantity * item.qty, out spent)
				: rules.Client.Credit(p.in_ItemDef_id, p.outChangeQuantity * item.qty, out granted));
			return done ? null : ItemTxResultCodes.FAILED_INV__NO_SPACE;
		}
	}
}

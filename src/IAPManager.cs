/*
 * Reinitialize loads every catalog from the start response into name-keyed and SKU-keyed tables,
 * records each item's price and fills in its local price fields, then marks the manager
 * initialized. Initialize does the same and afterwards starts the billing service or Unibiller
 * with this object as its callback. Purchase files the item under its SKU as pending, and the
 * billing callbacks find it there by the id they report. A paid receipt goes to the server through
 * the IAP client; Verified or Fail then reports a Transaction and, when the callback state is
 * Process, calls the success or failure callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using online.client.services.iap;
using online.client.services.itemtx;
using online.common.services.iap;
using TalviNia.Store;
using Unibill;
using Unibill.Impl;

// Class: IAPManager
//
// The store's catalogs and the purchase of their items. Catalogs come with the IAP system's start response;
// real-money purchases go to the billing service given, else to Unibill's billing front (Unibiller), and an
// item is granted only once the billing service reports it paid with a receipt and the server has verified
// that receipt (the server grants it).
//
public class IAPManager : Singleton<IAPManager>, IBillingServiceCallback
{
	/// <summary>
	/// Process is the only value; the success and failure callbacks go out only when the stored
	/// state is Process.
	/// </summary>
	public enum OnPurchaseCallbackState
	{
		Process,
	}

	private IIapClient _iapClient;
	private IBillingService _billingService;
	private IPriceListProvider _priceListProvider;
	private Action<Transaction> _onTransaction;
	private Action<PurchaseItem, PurchaseResult> _onPurchaseSuccess;
	private Action<PurchaseItem, string> _onPurchaseFailure;
	private Action<IAPManagerState> _onInitialized;
	private OnPurchaseCallbackState _callbackState;
	/// <summary>
	/// Names of loaded catalogs to show as store tabs; empty until SetTabbedStoreCatalogs is
	/// called.
	/// </summary>
	private string[] _tabbedStoreCatalogs = new string[0];
	/// <summary>
	/// Catalogs by name, holding their visible items only.
	/// </summary>
	private readonly Dictionary<string, PurchaseCatalog> _catalogs = new Dictionary<string, PurchaseCatalog>();
	/// <summary>
	/// Every loaded item that has a SKU, visible or not; where two catalogs share a SKU, the first
	/// one loaded is kept.
	/// </summary>
	private readonly Dictionary<string, PurchaseItem> _uncatalogedItems = new Dictionary<string, PurchaseItem>();
	/// <summary>
	/// Items waiting on the billing service, keyed by SKU. An entry is removed on success,
	/// cancellation or failure, and a second purchase of the same SKU replaces the first.
	/// </summary>
	private readonly Dictionary<string, PurchaseItem> _pendingPurchases = new Dictionary<string, PurchaseItem>();

	public bool Initialized { get; private set; }

	public ItemTxClient ItemTxClient { get; private set; }

	/// <summary>
	/// A null offer list counts as empty and null or empty names are dropped, so the names A, empty
	/// and null give one offer catalog, A.
	/// </summary>
	public static StartIapSystemRequest getStartIapSystemRequest(string storeCatalog, string[] offerCatalogs, string externalStoreUserId, string storeDataset)
	{
		return new StartIapSystemRequest
		{
			storeCatalog = new CatalogUID { name = storeCatalog },
			offerCatalogs = (offerCatalogs ?? new string[0]).Where(name => !string.IsNullOrEmpty(name)).Select(name => new CatalogUID { name = name }).ToArray(),
			ExternalStoreUserId = externalStoreUserId,
			StoreDataset = storeDataset
		};
	}

	public void Initialize(IIapClient iapClient, Action<Transaction> onTransaction, Action<PurchaseItem, PurchaseResult> onPurchaseSuccess,
		Action<PurchaseItem, string> onPurchaseFailure, Action<IAPManagerState> onInitialized, StartIapSystemResponse startResponse,
		ItemTxClient itemTxClient, OnPurchaseCallbackState callbackState, IPriceListProvider priceListProvider, IBillingService billingService)
	{
		// Reinitialize never touches the billing service, so it is set only here and stays the
		// same across later Reinitialize calls.
		_billingService = billingService;
		Reinitialize(iapClient, onTransaction, onPurchaseSuccess, onPurchaseFailure, onInitialized, startResponse, itemTxClient, callbackState, priceListProvider);
		// Billing starts only after the catalogs and prices are loaded.
		if (_billingService != null)
		{
			_billingService.initialise(this);
		}
		else
		{
			Unibiller.Initialise(this);
		}
	}

	public void Reinitialize(IIapClient iapClient, Action<Transaction> onTransaction, Action<PurchaseItem, PurchaseResult> onPurchaseSuccess,
		Action<PurchaseItem, string> onPurchaseFailure, Action<IAPManagerState> onInitialized, StartIapSystemResponse startResponse,
		ItemTxClient itemTxClient, OnPurchaseCallbackState callbackState, IPriceListProvider priceListProvider)
	{
		_iapClient = iapClient;
		_onTransaction = onTransaction;
		_onPurchaseSuccess = onPurchaseSuccess;
		_onPurchaseFailure = onPurchaseFailure;
		_onInitialized = onInitialized;
		_callbackState = callbackState;
		ItemTxClient = itemTxClient;

		// Catalogs load before the price list, because the default provider is built from the
		// prices they record.
		IAPManagerState state = LoadCatalogs(startResponse);
		_priceListProvider = priceListProvider ?? new PriceListProvider(AllItems().Select(item => item.Value).Where(price => price != null).ToArray());
		foreach (var pair in AllItems())
		{
			if (pair.Value != null)
			{
				// Items whose price entry is null keep whatever price fields they had.
				pair.Key.localizedPrice = (decimal)pair.Value.Price;
				pair.Key.priceInLocalCurrency = pair.Value.Price;
				pair.Key.localizedPriceString = _priceListProvider.GetLocalizedPrice(pair.Key.sku);
			}
		}

		// Set to true whatever state LoadCatalogs returned, CRITICAL_ERROR included; the state
		// reaches the caller only through the callback.
		Initialized = true;
		if (_onInitialized != null)
		{
			_onInitialized(state);
		}
	}

	private readonly Dictionary<PurchaseItem, PurchasePriceDTO> _prices = new Dictionary<PurchaseItem, PurchasePriceDTO>();

	private IEnumerable<KeyValuePair<PurchaseItem, PurchasePriceDTO>> AllItems()
	{
		return _prices;
	}

	private IAPManagerState LoadCatalogs(StartIapSystemResponse startResponse)
	{
		// Clearing first makes a Reinitialize replace the old catalogs instead of adding to them;
		// on a null response the tables stay empty and the IAP client is not started.
		_catalogs.Clear();
		_uncatalogedItems.Clear();
		_prices.Clear();
		if (startResponse == null)
		{
			return IAPManagerState.CRITICAL_ERROR;
		}

		_iapClient.Start(startResponse);
		IAPManagerState state = IAPManagerState.SUCCESS;
		if (startResponse.purchaseItems != null)
		{
			// The store catalog goes in before the catalog entries, so its items win any SKU clash
			// in the SKU table.
			AddCatalog(startResponse.storeCatalogName, startResponse.purchaseItems);
		}
		CatalogEntryDTO[] entries = startResponse.catalogsResponse == null ? null : startResponse.catalogsResponse.catalogs;
		if (entries == null)
		{
			// The store catalog is still loaded in this case, which is why the result is
			// SUCCESS_WITH_ERRORS rather than an error.
			return IAPManagerState.SUCCESS_WITH_ERRORS;
		}
		foreach (CatalogEntryDTO entry in entries)
		{
			// A null entry, or one without items, is skipped and downgrades the result, while the
			// other entries still load.
			if (entry == null || entry.items == null)
			{
				state = IAPManagerState.SUCCESS_WITH_ERRORS;
				continue;
			}
			AddCatalog(entry.name, entry.items);
		}
		return state;
	}

	private void AddCatalog(string name, PurchaseItemTxDTO[] items)
	{
		var catalog = new PurchaseCatalog { name = name };
		// Null DTOs are skipped and the rest go in priority order, lowest first, so a catalog's
		// visible list is sorted by priority.
		foreach (PurchaseItemTxDTO dto in items.Where(dto => dto != null).OrderBy(dto => dto.priority))
		{
			var item = new PurchaseItem(dto);
			// An item with no catalog of its own takes the name of the catalog it was loaded with.
			if (item.catalog == null)
			{
				item.catalog = name;
			}
			// Every item gets a price entry, visible or not.
			_prices[item] = dto.PurchasePrice;
			if (dto.isVisible)
			{
				catalog.purchaseItems.Add(item);
			}
			if (item.sku != null && !_uncatalogedItems.ContainsKey(item.sku))
			{
				_uncatalogedItems[item.sku] = item;
			}
		}
		// A catalog with a null name cannot be looked up, but its items are still priced and
		// indexed by SKU above.
		if (name != null)
		{
			_catalogs[name] = catalog;
		}
	}

	public void SetTabbedStoreCatalogs(string[] catalogNames)
	{
		// Keeps only names already loaded, so it must be called after the catalogs are in; a later
		// Reinitialize does not filter this list again.
		_tabbedStoreCatalogs = (catalogNames ?? new string[0]).Where(name => _catalogs.ContainsKey(name)).ToArray();
	}

	public string[] getTabbedStoreCatalogs()
	{
		return _tabbedStoreCatalogs;
	}

	public PurchaseCatalog GetPurchaseCatalog(string catalogName)
	{
		PurchaseCatalog catalog;
		return catalogName != null && _catalogs.TryGetValue(catalogName, out catalog) ? catalog : null;
	}

	public PurchaseItem GetUncatalogedPurchaseItemBySKU(string sku)
	{
		PurchaseItem item;
		return sku != null && _uncatalogedItems.TryGetValue(sku, out item) ? item : null;
	}

	// Asks the billing service for the item's price; the item is granted only after a paid, verified receipt.
	public void Purchase(PurchaseItem purchaseItem)
	{
		// Null and restricted items fail at once through Fail, which still reports a Transaction.
		if (purchaseItem == null || purchaseItem.PurchaseIsRestricted())
		{
			Fail(purchaseItem, "restricted or unknown item");
			return;
		}
		if (!Initialized)
		{
			Fail(purchaseItem, "billing is not available");
			return;
		}
		// Filed before the billing call, because the billing service's reply is matched by this
		// SKU.
		_pendingPurchases[purchaseItem.sku] = purchaseItem;
		if (_billingService != null)
		{
			_billingService.purchase(purchaseItem, purchaseItem.cookie);
		}
		else
		{
			Unibiller.initiatePurchase(purchaseItem.sku, purchaseItem.cookie);
		}
	}

	public void onSetupComplete(bool successful)
	{
		if (!successful)
		{
			GARLETORDebug.LogError("IAPManager: the billing service did not start");
		}
	}

	public void onPurchaseSucceeded(string platformSpecificId, string receipt, string transactionId)
	{
		PurchaseItem purchaseItem;
		// The billing service's id is looked up as a SKU; an id with no pending purchase is logged
		// and dropped without any callback.
		if (platformSpecificId == null || !_pendingPurchases.TryGetValue(platformSpecificId, out purchaseItem))
		{
			GARLETORDebug.LogError("IAPManager: a purchase that was not asked for: " + platformSpecificId);
			return;
		}
		// Removed before verification, so a repeated callback for the same id is treated as one
		// that was not asked for.
		_pendingPurchases.Remove(platformSpecificId);
		// A null or empty receipt fails with INVALID_RECEIPT, and nothing goes to the server.
		if (string.IsNullOrEmpty(receipt))
		{
			Fail(purchaseItem, PurchaseResult.Result.INVALID_RECEIPT);
			return;
		}
		PurchasePriceDTO price;
		// The currency comes from the stored price entry and is null when there is none; the
		// amount comes from the item's local price.
		_prices.TryGetValue(purchaseItem, out price);
		PurchaseRequest request = new PurchaseRequest
		{
			productId = platformSpecificId,
			receipt = receipt,
			price = purchaseItem.priceInLocalCurrency,
			currencyType = price == null ? null : price.Currency,
			cookie = purchaseItem.cookie
		};
		// Only the first result in the server's answer counts; a failed request is reported as
		// NONE.
		_iapClient.VerifyPurchase(new[] { request })
			.WithSuccessHandler(resp => Verified(purchaseItem, resp.results == null ? null : resp.results.FirstOrDefault()))
			.WithFailureHandler((info, reason, description) =>
			{
				Fail(purchaseItem, PurchaseResult.Result.NONE);
				return true;
			})
			.Execute();
	}

	// The server's answer on the receipt: only a verified purchase is reported a success (the server has granted it).
	private void Verified(PurchaseItem purchaseItem, PurchaseResult result)
	{
		// A missing result counts as NONE, and any code other than SUCCESS fails with that code.
		if (result == null || result.result != PurchaseResult.Result.SUCCESS)
		{
			Fail(purchaseItem, result == null ? PurchaseResult.Result.NONE : result.result);
			return;
		}
		// The transaction is reported before the success callback.
		Report(purchaseItem, result);
		if (_callbackState == OnPurchaseCallbackState.Process && _onPurchaseSuccess != null)
		{
			_onPurchaseSuccess(purchaseItem, result);
		}
	}

	// The billing service ended the purchase unpaid.
	public void onPurchaseCancelledEvent(string item)
	{
		PurchaseItem purchaseItem;
		// Cancellations for items that are not pending are ignored.
		if (item != null && _pendingPurchases.TryGetValue(item, out purchaseItem))
		{
			Fail(purchaseItem, PurchaseResult.CANCELED_TRANSACTION);
		}
	}

	public void onPurchaseReceiptRetrieved(string platformSpecificId, string receipt)
	{
	}

	public void onTransactionsRestoredSuccess()
	{
	}

	public void logError(UnibillError error)
	{
		GARLETORDebug.LogError("IAPManager: billing error " + error);
	}

	private void Fail(PurchaseItem purchaseItem, string reason)
	{
		// Null items or SKUs skip the pending table, but the failure is still reported.
		if (purchaseItem != null && purchaseItem.sku != null)
		{
			_pendingPurchases.Remove(purchaseItem.sku);
		}
		// This result carries only the reason and SKU, so the Transaction's receipt, currency and
		// item output come out at their defaults.
		Report(purchaseItem, new PurchaseResult { result = reason, productId = purchaseItem == null ? null : purchaseItem.sku });
		if (_callbackState == OnPurchaseCallbackState.Process && _onPurchaseFailure != null)
		{
			_onPurchaseFailure(purchaseItem, reason);
		}
	}

	private void Report(PurchaseItem purchaseItem, PurchaseResult result)
	{
		// The transaction goes out whatever the callback state is; its price is 0 when there is no
		// item.
		if (_onTransaction != null)
		{
			_onTransaction(new Transaction
			{
				sku = result.productId,
				price = purchaseItem == null ? 0f : purchaseItem.priceInLocalCurrency,
				result = result.result,
				purchaseResult = result,
				currency = result.currencyType,
				item = purchaseItem,
				receipt = result.receipt,
				itemTxOutput = result.itemTxOutput
			});
		}
	}
}

/*
 * Keeps static store-catalog state and prices purchase items from their JSON metadata.
 * GetStoreCatalogs returns an override list when one is set, either once or until cleared, and
 * otherwise falls back to IAPManager's tabbed catalogs. SetPVPStoreCatalogs keeps only names
 * IAPManager can resolve, and GetPVPStoreCatalogs returns that list. GetLowestCostItemInCatalog
 * gathers items from the named catalogs, keeps those whose metadata names the given currency, and
 * returns the cheapest cost according to GetPurchaseCost. ResetStaticVariables clears every piece
 * of static state.
 */
using System;
using System.Linq;

using System.Collections.Generic;
using UnityEngine;


using TalviNia.Store;
using JsonFx.Json;
using online.common.services.itemtx;

public static class StoreHelper {

    /// <summary>
    /// After this call, GetStoreCatalogs falls back to IAPManager and GetPVPStoreCatalogs logs an
    /// error and returns null.
    /// </summary>
    public static void ResetStaticVariables()
    {
        overriddenStoreCatalogs = null;
        useJustOnce = false;
        _tabbedStoreCatalogsPVP = null;
    }

	/// <summary>
	/// Only consulted while overriddenStoreCatalogs is non-null. When true, the next
	/// GetStoreCatalogs call consumes the override.
	/// </summary>
	static bool useJustOnce = false;

	/// <summary>
	/// With the default true, the override applies once. For example, after SetStoreCatalogs(a),
	/// the first GetStoreCatalogs returns a and the second returns IAPManager's catalogs.
	/// </summary>
	public static void SetStoreCatalogs(string[] storeCatalogs, bool useJustOnce = true) {
		overriddenStoreCatalogs = storeCatalogs;
		StoreHelper.useJustOnce = useJustOnce;
	}

	/// <summary>
	/// Leaves useJustOnce untouched; that is harmless because the flag is only read while an
	/// override exists.
	/// </summary>
	public static void SetDefaultCatalog() {
		overriddenStoreCatalogs = null;
	}

	public static string[] GetStoreCatalogs() {
		if (overriddenStoreCatalogs != null) {
			// The reference is saved before the one-shot clear so the caller still receives the
			// override.
			string[] overridden = overriddenStoreCatalogs;
			if (useJustOnce) {
				useJustOnce = false;
				overriddenStoreCatalogs = null;
			}
			return overridden;
		} else {
			return IAPManager.Instance.getTabbedStoreCatalogs();
		}
	}

	private static string[] _tabbedStoreCatalogsPVP = null;

	/// <summary>
	/// Unknown names are logged and dropped while the rest keep their order. If none resolve, the
	/// stored list is empty and the getter then returns null.
	/// </summary>
	public static void SetPVPStoreCatalogs(string[] catalogNames) {
		List<string> validCatalogs = new List<string>();
		for (int i = 0; i < catalogNames.Length; i++) {
			var catalog = IAPManager.Instance.GetPurchaseCatalog(catalogNames[i]);
			if (catalog != null) {
				validCatalogs.Add(catalogNames[i]);
			} else {
				GARLETORDebug.LogError("Catalog does not exist: " + catalogNames[i]);
			}
		}

		_tabbedStoreCatalogsPVP = validCatalogs.ToArray();
	}

	public static string[] GetPVPStoreCatalogs() {
		// Returns null, after logging, both when the list was never set and when it ended up
		// empty.
		if (_tabbedStoreCatalogsPVP.IsNullOrEmpty()) {
			GARLETORDebug.LogError("Error getting PVP store catalogs: Catalogs do not exist.");
			return null;
		}

		return _tabbedStoreCatalogsPVP;
	}

    public static int GetLowestCostItemInCatalog(string[] catalogNames, string currencyName = null)
    {

        List<PurchaseItem> items = new List<PurchaseItem>();

        for (int i = 0; i < catalogNames.Length; i++)
        {
            PurchaseCatalog catalog = IAPManager.Instance.GetPurchaseCatalog(catalogNames[i]);
            // Every item from all named catalogs is collected before filtering.
            items.AddRange(catalog.purchaseItems);
        }

        // Matching is an exact string comparison of PURCHASE_USING against currencyName.
        List<PurchaseItem> sortedList = (from item in items where UsesCurrency(item, currencyName) select item).ToList();
        // Sorts ascending by cost, with null items first. GetPurchaseCost deserializes the
        // metadata on each call, so every comparison parses JSON again. For example, costs 50, 20
        // and 35 sort to 20, 35, 50, and the method returns 20.
        sortedList.Sort((PurchaseItem x, PurchaseItem y) =>
        {
            if (x == null && y == null) return 0;
            if (x == null) return -1;
            if (y == null) return 1;
            if (StoreHelper.GetPurchaseCost(x) < StoreHelper.GetPurchaseCost(y)) return -1;
            if (StoreHelper.GetPurchaseCost(x) > StoreHelper.GetPurchaseCost(y)) return 1;
            return 0;
        });

        PurchaseItem lowestCostItem = sortedList.FirstOrDefault();
        // With no matching item, the result is 0.
        if (lowestCostItem == null) return 0;
        return GetPurchaseCost(lowestCostItem);
    }

    public static bool UsesCurrency(PurchaseItem purchaseItem, string currencyName)
    {

        Dictionary<string, object> metaData;
        try
        {
            metaData = JsonReader.Deserialize<Dictionary<string, object>>(purchaseItem.metaData);
        }
        catch (Exception e)
        {
            GARLETORDebug.LogError("This SKU likely failed to be deserialized: " + purchaseItem.name);
            GARLETORDebug.LogError("MetaData: " + purchaseItem.metaData);
            GARLETORDebug.LogError("Exception: " + e.ToString());
            // Deserialization failures are logged with the SKU name and raw metadata, then
            // rethrown to the caller.
            throw e;
        }

        object objCurrency = string.Empty;
        // Returns false when the PURCHASE_USING key is absent. The initial empty value is always
        // overwritten by TryGetValue.
        return metaData.TryGetValue("PURCHASE_USING", out objCurrency) && objCurrency.ToString() == currencyName;
    }

    /// <summary>
    /// Gets the IAP Diamond equivalent of a PurchaseItem. 
    /// </summary>
    /// <param name="purchaseItem">what's this gear worth?</param>
    /// <returns>price (in diamonds)</returns>
    public static int GetPurchaseCost(PurchaseItem purchaseItem)
    {
        Dictionary<string, object> metaData;
        try
        {
            metaData = JsonReader.Deserialize<Dictionary<string, object>>(purchaseItem.metaData);
        }
        catch (Exception e)
        {
            GARLETORDebug.LogError("This SKU likely failed to be deserialized: " + purchaseItem.name);
            GARLETORDebug.LogError("MetaData: " + purchaseItem.metaData);
            GARLETORDebug.LogError("Exception: " + e.ToString());
            throw e;
        }


        // Three cases apply. An item with PURCHASE_FOR and a parsable originalValue costs
        // originalValue times quantity, so "40" with quantity 3 gives 120. A ctreward SKU costs
        // the negated first non-positive output change times quantity, so -25 with quantity 2
        // gives 50. Everything else falls through to the truncated localizedPrice.
        if (metaData.ContainsKey("PURCHASE_FOR"))
        {
            object originalValue = null;
            string originalValueString = string.Empty;
            int originalPrice = 0;
            if (metaData.TryGetValue("originalValue", out originalValue))
            {
                // The value is only used if the JSON gave a string. A number makes this null,
                // TryParse fails, and the price falls through to localizedPrice.
                originalValueString = originalValue as string;
                if (int.TryParse(originalValueString, out originalPrice))
                {
                    return originalPrice * purchaseItem.quantity;
                }
            }
        }
        else if (purchaseItem.sku.StartsWith("boB.ctreward"))
        {
            if (purchaseItem.itemTx_id != -1)
            {
                List<ItemTxParamDTO> itemTxList = IAPManager.Instance.ItemTxClient.GetItemTxParamsFromItemTxId(purchaseItem.itemTx_id);

                // First throws InvalidOperationException when no parameter has an
                // outChangeQuantity below 1.
                ItemTxParamDTO itemTxParam = itemTxList.First(itemTx => itemTx.outChangeQuantity < 1);

                return -1 * itemTxParam.outChangeQuantity * purchaseItem.quantity;
            }
            else
            {
                // A ctreward SKU with no transaction id costs 0.
                return 0;
            }
        }

        // decimal.ToInt32 truncates toward zero, so 4.99 becomes 4. This line is also reached when
        // PURCHASE_FOR has no usable originalValue.
        return decimal.ToInt32(purchaseItem.localizedPrice);
    }

    /// <summary>
    /// Public, so callers can set it directly. In that case useJustOnce keeps whatever value it
    /// last had.
    /// </summary>
    public static string[] overriddenStoreCatalogs = null;
}

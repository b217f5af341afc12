/*
 * Picks the tile prefab and the component type used for each purchase item in a store container.
 * The PopulateFrom overloads hand the items to Populator.Populate with PopulateCallback, which
 * answers the question for one item at a time. The checks run in a fixed order: restriction first,
 * then SKU prefixes, then timed-offer metadata keys, and finally plain IAP as the fallback.
 * Because of this order, an item is matched by the first rule that fits it.
 */
using System.Collections.Generic;
using System.Linq;
using TalviNia.Store;
using online.common.services.itemtx;
using JsonFx.Json;
using TalviNia;
using UnityEngine;

public sealed class StoreScreenPopulator : MonoBehaviour, IStorePopulator
{
    // Blackcomb: Set Us Up The Bomb
    public GameObject storeTileStamina;
    // !Blackcomb
    public GameObject storeTileIAP;
    public GameObject storeTileVC;
    public GameObject storeTileIAPTimed;
    public GameObject storeTileFyberVideo;
    public GameObject storeTileFyberOfferWall;

    public void PopulateFrom(GameObject containerTarget, PurchaseCatalog purchaseCatalog)
    {
        // The catalog's items are copied into a list so that the list overload does the work.
        PopulateFrom(containerTarget, purchaseCatalog.purchaseItems.ToList());
    }

    public void PopulateFrom(GameObject containerTarget, List<PurchaseItem> purchaseItems)
    {
        Populator.Populate(containerTarget, purchaseItems, PopulateCallback);
    }

    public void PopulateCallback(PurchaseItem item, out GameObject prefab, out System.Type script)
    {
        // A restricted item that is not meant to be replaced gets null for both outputs, so no
        // tile type is chosen for it.
        if (item.PurchaseIsRestricted() && !item.purchaseRestriction.ReplaceIfRestricted)
        {
            prefab = null;
            script = null;
            return;
        }

        // Metadata is parsed for every item that is not skipped, even though only the timed-offer
        // check uses it, so a malformed metadata string throws here even for SKU-matched items.
        var metaData = JsonReader.Deserialize<Dictionary<string, object>>(item.metaData);

        // Blackcomb: Set Us Up The Bomb (stamina cost)
        if (item.sku.StartsWith(online.common.services.photon.AuthenticatePhotonClientResponse.MSG_014344))
        {
            // The stamina prefix is tested before the other prefixes, so a stamina SKU always gets
            // the stamina tile.
            prefab = storeTileStamina;
            script = typeof(StoreItemStamina);
        }
        // !Blackcomb
        else if (item.sku.StartsWith(PurchaseItemSkus.TAG_FYBER_VIDEO) || item.sku.StartsWith(PurchaseItemSkus.TAG_OFFERTORO_VIDEO))
        {
            prefab = storeTileFyberVideo;
            script = typeof(StoreItemFyberVideo);
        }
        else if (item.sku.StartsWith(PurchaseItemSkus.TAG_FYBER_OFFERWALL) || item.sku.StartsWith(PurchaseItemSkus.TAG_OFFERTORO_OFFERWALL))
        {
            prefab = storeTileFyberOfferWall;
            script = typeof(StoreItemFyberOfferWall);
        }
        else if (item.sku.StartsWith(PurchaseItemSkus.TAG_VC))
        {
            prefab = storeTileVC;
            script = typeof(StoreItemVirtualCurrency);
        }
        else if (metaData.ContainsKey(PurchaseItemMetaData.KEY_AVAILABLITY) && metaData.ContainsKey(PurchaseItemMetaData.KEY_UTC_TRUE_STAMP))
        {
            // Both the availability key and the UTC stamp key must be present. An item with only
            // one of them falls through to the plain IAP tile.
            prefab = storeTileIAPTimed;
            script = typeof(StoreItemIAPTimed);
        }
        else
        {
            // Anything not matched above is shown as a standard real-money tile.
            prefab = storeTileIAP;
            script = typeof(StoreItemIAP);
        }
    }
}

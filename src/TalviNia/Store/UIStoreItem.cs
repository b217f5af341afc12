using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

namespace TalviNia.Store
{
    // A tile of the store that shows one purchase item.
    public abstract class UIStoreItem : MonoBehaviour
    {
        public abstract void Setup(PurchaseItem purchaseItem);

        // Reads the item's metadata, adds the item under both keys its readers use, and has each decorator show it.
        protected static Dictionary<string, object> Decorate(PurchaseItem purchaseItem, List<UIDecorator> decorators)
        {
            Dictionary<string, object> metaData = JsonReader.Deserialize<Dictionary<string, object>>(purchaseItem.metaData) ?? new Dictionary<string, object>();
            metaData["purchaseItem"] = purchaseItem;
            metaData["PurchaseItem"] = purchaseItem;
            if (decorators != null)
            {
                foreach (var decorator in decorators)
                {
                    decorator.enabled = true;
                    decorator.Decorate(metaData);
                }
            }
            return metaData;
        }
    }
}

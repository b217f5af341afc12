using UnityEngine;

namespace TalviNia.Store
{
    // A tile of the store that shows one purchase item.
    public abstract class UIStoreItem : MonoBehaviour
    {
        public abstract void Setup(PurchaseItem purchaseItem);
    }
}

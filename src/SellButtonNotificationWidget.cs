/*
 * Shows the inventory overflow count on a sell button. The count is refreshed on enable and after
 * every successful purchase reported by BlackcombPurchaseHandler. It is hidden again when the
 * overflow providers with tag 14 cover the overflow and the player's level meets the sacrifice
 * unlock rank. Visibility is set through the components' enabled flags instead of activating
 * GameObjects.
 */
using UnityEngine;
using Lornetro;
using Lornetro.Store;

public class SellButtonNotificationWidget : MonoBehaviour
{
    private UILabel label;
    private UISprite sprite;


    private void OnEnable()
    {
    	this.label = base.GetComponentInChildren<UILabel>(true);
        this.sprite = base.GetComponentInChildren<UISprite>(true);

        // The purchase event is static, so OnDisable must detach the handler to stop a disabled
        // widget from being called.
        BlackcombPurchaseHandler.OnPurchaseSuccess += this.UpdateLabel;

        this.UpdateLabel();
    }


    private void OnDisable()
    {
    	BlackcombPurchaseHandler.OnPurchaseSuccess -= this.UpdateLabel;
    }


    private void UpdateLabel()
    {
    	int ratio = InventoryTools.GetOverflowItemDataProvidersByTag(14L).Count;
        int inventoryOverflow = InventoryTools.GetOverflowItemCount();
        this.sprite.enabled = inventoryOverflow > 0;
        this.label.enabled = inventoryOverflow > 0;

        // The text is always written, including "0", because visibility comes only from the
        // enabled flags.
        this.label.text = inventoryOverflow.ToString();

        long rank = BlackcombOnlineManager.Instance.Client.PlayerClient.Player.level;
        bool meetsReqRank = rank >= SacrificeVars.unlockReqRank;

        // For example, an overflow of 5 with 5 tag-14 providers at a qualifying level hides the
        // badge; an overflow of 6 with the same providers still shows "6".
        if (ratio >= inventoryOverflow && ratio > 0 && meetsReqRank) {
            this.sprite.enabled = false;
            this.label.enabled = false;
        }
    }

    /// <summary>
    /// Reports the InventoryTools character-overflow flag and does not depend on the badge state.
    /// </summary>
    public bool HasOverflowCharacters()
    {
        return InventoryTools.IsCharacterOverflowed;
    }
}

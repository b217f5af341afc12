/*
 * Shows the number of overflowed inventory items for itemType, refreshed on enable and after each
 * successful purchase through a static event.
 */
using TalviNia.Tags;
using Lornetro.Store;
using UnityEngine;

public partial class OverflowItemNotificationWidget : MonoBehaviour
{
    UILabel label;
    UISprite sprite;
    
	void OnEnable()
    {
        label = GetComponentInChildren<UILabel>(true);
        sprite = GetComponentInChildren<UISprite>(true);
		BlackcombPurchaseHandler.OnPurchaseSuccess += UpdateLabel;
		UpdateLabel ();
	}

	void OnDisable()
	{
		BlackcombPurchaseHandler.OnPurchaseSuccess -= UpdateLabel;
    }

    void UpdateLabel()
    {
		int count = 0;
        // EQUIPMENT uses the dedicated overflow count; any other tag's int value filters the
        // overflow data providers.
        if (itemType == RagTag.EQUIPMENT)
        {
            count = InventoryTools.GetOverflowItemCount();
        }
        else
        {
            count = InventoryTools.GetOverflowItemDataProvidersByTag((int)itemType).Count;
        }

        // Toggles the components rather than their GameObjects, so the widget stays active and
        // subscribed when the count is zero.
        sprite.enabled = count > 0;
		label.enabled = count > 0;
        label.text = count.ToString();
    }

    public bool HasOverflowCharacters()
    {
        return InventoryTools.IsCharacterOverflowed;
    }
}

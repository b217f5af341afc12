/*
 * Sells a chosen set of items for gold. On push, the screen below decides what is listed and the
 * itemType: an InventoryScreen showing talismans gives the unequipped talismans, a PowerUpScreen
 * gives its materials, and anything else gives all characters. sellList reports changes through
 * OnSellItemsChanged, which updates the gold label and enables Sell only when something is chosen.
 * A sell click sends one batch request chosen by itemType, reloads an InventoryScreen below, pops
 * this screen and refreshes the currency overlay.
 */
using System.Collections.Generic;
using System.Linq;
using blackcomb.common.services.inventory;
using online.client.services.itemtx;
using online.common.services.itemtx;
using TalviNia.Tags;

// Class: SellItemsScreen
//
// Lists the items of the kind the screen below shows (the inventory's
// characters or talismans, the power-up screen's echoes or runes); the player
// picks some and sells them for gold within the open inventory management.
//
public class SellItemsScreen : BlackcombScreen
{
    [RagTag("SellItemsScrollView")]
    private SellItemsScrollableList sellList;

    [RagTag("GoldValue_Lbl")]
    private UILabel goldValueLabel;

    [RagTag("Sell_Btn")]
    private UIButton sellButton;

    private string itemType = SimData.SC;

    public override void OnPush()
    {
        base.OnPush();

        List<ItemInstanceDTO> items = GetItemsToList(ScreenManager.Instance.GetScreenBelow(this), out itemType);
        sellList.OnSellItemsChanged = OnSellItemsChanged;
        sellList.Configure(items, SelectableItemsScrollableList.SelectionType.Multiselect, itemType);
        // Called once by hand so the label and button show the list's state from the start.
        OnSellItemsChanged(0);
    }

    private static List<ItemInstanceDTO> GetItemsToList(UIScreen below, out string itemType)
    {
        InventoryScreen inventoryScreen = below as InventoryScreen;
        if (inventoryScreen != null && inventoryScreen.ListManager.CurrentListType == InventoryItemsScrollableList.ListElementType.TALISMAN)
        {
            itemType = SimData.tal;
            return InventoryTools.GetAllUnEquippedTalisman();
        }

        PowerUpScreen powerUpScreen = below as PowerUpScreen;
        if (powerUpScreen != null)
        {
            // A null MaterialDtos counts as empty; a new list is returned, so the power-up
            // screen's list is not shared.
            List<ItemInstanceDTO> materials = powerUpScreen.MaterialDtos ?? new List<ItemInstanceDTO>();
            ItemTxClient txClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
            // SimData.e when any material has the ECHO tag, otherwise SimData.r, also when there
            // are no materials.
            itemType = materials.Any(m => txClient.HasItemDefTagId(m.itemDef_id, TagId.ECHO)) ? SimData.e : SimData.r;
            return new List<ItemInstanceDTO>(materials);
        }

        itemType = SimData.SC;
        return InventoryTools.GetAllCharacters();
    }

    private void OnSellItemsChanged(int count)
    {
        if (goldValueLabel != null)
        {
            goldValueLabel.text = StringFormatter.Format(sellList.GoldValue);
        }
        if (sellButton != null)
        {
            sellButton.isEnabled = sellList.SellItemsCount > 0;
        }
    }

    [RagTagButton("Sell_Btn")]
    public void OnSellClick()
    {
        Dictionary<ItemInstanceDTO, long> toSell = new Dictionary<ItemInstanceDTO, long>(sellList.FormattedItemsToSell);
        // With nothing chosen, no request is sent and the screen stays open.
        if (toSell.Count == 0)
        {
            return;
        }

        Sell(toSell);

        InventoryScreen inventoryScreen = ScreenManager.Instance.GetScreenBelow(this) as InventoryScreen;
        if (inventoryScreen != null)
        {
            inventoryScreen.ReloadData();
        }
        ScreenManager.Instance.PopScreen<SellItemsScreen>();
        CurrencyOverlayScreen.UpdateSocialDisplay(false, true);
    }

    private void Sell(Dictionary<ItemInstanceDTO, long> toSell)
    {
        var inventoryClient = BlackcombOnlineManager.Instance.Client.InventoryClient;
        var dataVersionProvider = BlackcombOnlineManager.Instance.DataVersionProvider;
        // SimData.SC goes to SellCharactersBatch; every other itemType goes to SellItemsBatch.
        if (itemType == SimData.SC)
        {
            inventoryClient.SellCharactersBatch(toSell, dataVersionProvider);
        }
        else
        {
            inventoryClient.SellItemsBatch(toSell, dataVersionProvider);
        }
    }

    [RagTagButton("Close_Btn")]
    public void OnCloseClick()
    {
        ScreenManager.Instance.PopScreen<SellItemsScreen>();
    }
}

/*
 * Shows an inventory count on one label, either for characters or for unequipped talismans.
 * UpdateCounter dispatches on the type. A null payload or a local player gets a "count/limit"
 * label whose limit comes from the item client's expanded sequence limit. A remote player, looked
 * up by the payload's user id, gets only the bare count. LimitReached offers the talisman count
 * check to other code without touching the label.
 */
using System;
using TalviNia.Tags;
using UnityEngine;

/// <summary>
///     Keep track of the character active/max and talisman available/max
/// </summary>
public partial class InventoryCounter : MonoBehaviour {
    [RagTag("CounterLabel")]
    private UILabel counterLabel;

    /// <summary>
    /// Two separate checks, so a type other than CHARACTER or TALISMAN leaves the label unchanged.
    /// </summary>
    public void UpdateCounter(type type, InventoryScreenPayload payload=null) {
        if (type == type.CHARACTER) {
            DisplayCharacter(payload);
        }

        if (type == type.TALISMAN) {
            DisplayTalisman(payload);
        }
    }

    private void DisplayCharacter(InventoryScreenPayload payload) {
        //if no payload, assume local character selector
        if (payload == null || payload.playerType == PlayerType.LOCAL) {
            int numActive = InventoryTools.GetCharacterCount(true);
            int limit =
                BlackcombOnlineManager.Instance.Client.ItemTxClient.GetExpandedSequenceLimit(1L);
            SetLabel(numActive, limit);
        } else {

            // A remote player's count is the length of their characters array, and no limit is
            // shown for them.
            int numActive = RemoteInventoryTools.GetRemotePlayerByUserId(payload.userId).characters.Length;
            SetLabel(numActive);
        }

    }

    /// <summary>
    /// True once the count reaches the limit, e.g. 50 unequipped talismans against a limit of 50.
    /// The limit is always the one from InventoryLimit, whoever the payload names.
    /// </summary>
    public static bool LimitReached(InventoryScreenPayload payload) {
        return InventoryCount(payload) >= InventoryLimit();
    }

    /// <summary>
    /// Gets the current amount of talismans in the player's inventory
    /// </summary>
    /// <param name="payload">is the player remote or local?</param>
    private static int InventoryCount(InventoryScreenPayload payload)
    {
        int inventoryAmount= 0;
        if (payload == null || payload.playerType == PlayerType.LOCAL)
        {
            // Only unequipped talismans are counted, both locally and for a remote user.
            inventoryAmount = InventoryTools.GetAllUnEquippedTalisman().Count;
        }
        else
        {
            inventoryAmount  = RemoteInventoryTools.GetAllUnEquippedTalismanDataProviders(payload.userId).Count;
        }
        return inventoryAmount;
    }

    private static int InventoryLimit() {
        return
            BlackcombOnlineManager.Instance.Client.ItemTxClient.GetExpandedSequenceLimit(1003L);
    }

    private void DisplayTalisman(InventoryScreenPayload payload)
    {
        if (payload == null || payload.playerType == PlayerType.LOCAL)
        {
            SetLabel(InventoryCount(payload), InventoryLimit());
        } else
        {
            SetLabel(InventoryCount(payload));
            
        }

    }

    /// <summary>
    /// The colour prefix is added only when current is strictly above limit, so 50/50 has no flag
    /// but 51/50 does; the [-] is always written, giving e.g. "[-]12/40".
    /// </summary>
    private void SetLabel(int current, int limit) {
        string maxFlag = "";
        if (limit < current) {
            maxFlag = "color=#f07d70|!!";
        }

        counterLabel.text = String.Format("{0}[-]{1}/{2}", maxFlag, current, limit); //[-] shuts off the colour flag
    }

    private void SetLabel(int inventorySize) {
        // Remote counts have no limit and are written after a white colour tag, e.g. "[ffffff]7".
        string color = "[ffffff]";
        counterLabel.text = String.Format("{0}{1}", color, inventorySize);
    }


}

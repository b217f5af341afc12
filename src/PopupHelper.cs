/*
 * Provides static popup helpers. ShowOverflowPopup looks at the player's items in temporary or
 * overflow storage and picks a localized type label from the first item's data type. It then
 * builds the message with the item count and that label, and pushes a GenericPopupTwo whose accept
 * button runs the caller's callback and whose cancel button has no callback. ShowRateUsPopUp just
 * pushes the rate-the-game screen.
 */
using System;
using TalviNia;
using online.common.services.itemtx;
using System.Collections.Generic;
using System.Linq;

public static class PopupHelper {
    
	public static void ShowOverflowPopup(Action onOKCallback, string message = "") {
		List<ItemInstanceDTO> overflowInstances = BlackcombOnlineManager.Instance.Client.InventoryClient.GetItemsInTempOrOverflow();
		// With nothing in overflow, no popup is shown and onOKCallback is never invoked.
		if (overflowInstances == null || overflowInstances.Count == 0) return;

		// Only the first overflow item's type picks the label, even if the overflow mixes several
		// types.
		Lornetro.SimDataTypes type = BlackcombOnlineManager.Instance.Client.InventoryClient.GetDataTypeFromId(overflowInstances.First().itemDef_id);
		// Data types not listed below keep this empty key.
		string typeString = string.Empty;
        string defaultMessage = "blackcomb_ui_overflow_description";

		switch (type)
		{
			case Lornetro.SimDataTypes.Echoes:
			    typeString = "blackcomb_ui_echoes";
				break;
			case Lornetro.SimDataTypes.Characters:
			    typeString = "blackcomb_ui_characters";
				break;
			case Lornetro.SimDataTypes.Runes:
			    typeString = "blackcomb_ui_runes";
				break;
            case Lornetro.SimDataTypes.Souls:
                typeString = "blackcomb_ui_refinement_mats";
                // Souls are the only type that also changes the default message key.
                defaultMessage = "blackcomb_ui_alet_overflow_description";
                break;
			case Lornetro.SimDataTypes.Talisman:
			    typeString = "blackcomb_ui_charms";
				break;

			default:
				break;
		}
        
		GenericPopupTwo popup = ScreenManager.Instance.PushScreen<GenericPopupTwo>();

	    // A message passed by the caller overrides the default, including the Souls-specific one.
	    if (string.IsNullOrEmpty(message))
	    {
	        message = defaultMessage;
	    }

	    string localizedTypeString = LocManager.Instance.GetLocString(typeString);

		// The message's "amount" placeholder receives the overflow count, and "itemType" receives
		// the localized label. The cancel action is null.
		popup.FillTemp(LocManager.Instance.GetLocString("blackcomb_ui_overflow_title"),
			LocManager.Instance.GetSubstitutedLocString(message, new string[] { "amount", "itemType" }, new object[] { overflowInstances.Count, localizedTypeString }),
			LocManager.Instance.GetLocString("blackcomb_ui_cancel"),
			null,
			LocManager.Instance.GetLocString("blackcomb_ui_accept"),
			onOKCallback);
	}

    public static void ShowRateUsPopUp()
    {
        ScreenManager.Instance.PushScreen<RateAppPopupScreen>("blackcomb_screen_rate_game");
    }
}

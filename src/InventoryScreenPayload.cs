using online.common.services;


using UnityEngine;

/// <summary>
/// Payload used to trigger the inventory dialog.
/// </summary>
public class InventoryScreenPayload : ScreenModelPayload {
	public long userId;
	public UserInfo userInfo;
	public StandardProfileDecorator profileDecorator;
	public PlayerType playerType;
	public InventoryCharacterPanel.State screenState;
	public InventoryScreenPayload() {
		// Every new payload opens the inventory on the stats view unless reassigned.
		screenState = InventoryCharacterPanel.State.STATS;
	}
}

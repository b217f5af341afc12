/*
 * Shows a single reward entry in a popup and tears it down on claim. OnPush spawns one pooled
 * RewardListElement under the grid and configures it for item 3005 with the APVP bonus stamina
 * quantity. OnClaimBtn pops the popup, refreshes the stamina overlay, returns the element to the
 * pool and then runs the close action given through SetCloseAction.
 */
using System;
using Lornetro;
using PathologicalGames;
using TalviNia.Tags;
using UnityEngine;

public class APVPListClearRewardPopup : BlackcombScreen, IPopUpManager
{

    [RagTag("Grid")]
    UIGrid grid;
    private Action onCloseAPvpRewards;

    RewardListElement listElement;
    public override void OnPush()
    {
        base.OnPush();
        Transform item;

        item = PoolManager.Pools[Loading.Resources].Spawn(Loading.RewardListElement, grid.transform.position,
            Quaternion.identity,grid.transform);

        item.localScale = Vector3.one;
        item.localPosition = Vector3.zero;


        listElement = item.GetComponent<RewardListElement>();
        // The same id 3005 drives the data type lookup, the definition id and the loot type, so
        // all three must change together.
        var simDataType = BlackcombOnlineManager.Instance.Client.InventoryClient.GetSimDataType(3005);
        SimItemDefinition rewardItem = new SimItemDefinition(simDataType){id = 3005};
        ItemViewModel model = new ItemViewModel(rewardItem,InventoryTools.ItemDefIdToSimLootType(3005), APVPVars.APVPListBeatenBonusStaminaQuantity);
        listElement.Configure(model, string.Empty,null,null);

        grid.Reposition();
        grid.enabled = true;

    }

    [RagTagButton("Claim_Btn")]
    public void OnClaimBtn()
    {
        ScreenManager.Instance.PopScreen<APVPListClearRewardPopup>();

        ScreenManager.Instance.GetScreenInstance<CurrencyOverlayScreen>(null, false).UpdateStaminaDisplay();

        // The element is unparented before it is despawned, so the grid no longer holds it when it
        // is repositioned below.
        listElement.gameObject.transform.parent = null;
        PoolManager.Pools[Loading.Resources].Despawn(listElement.transform);
        grid.Reposition();

        if (onCloseAPvpRewards != null)
            onCloseAPvpRewards();


    }

    /// <summary>
    /// The key is ignored, and every caller gets the same action that pushes this popup.
    /// </summary>
    public Action GetOpenAction(string key)
    {
        return OpenScreen;
    }

    private void OpenScreen()
    {
        ScreenManager.Instance.PushScreen<APVPListClearRewardPopup>();
    }

    public void SetCloseAction(Action action)
    {
        onCloseAPvpRewards = action;
    }
}

/*
 * Shows what selling the talisman would be worth, computed from its definition and level, when a
 * cost label is assigned. It wires the keep and sell buttons to buttonActions index 0 and 1.
 */
using UnityEngine;

public class TalismanKeepSellDecorator : MonoBehaviour, ITalismanInfoDecorator
{
    [SerializeField] private UILabel costLabel;
    [SerializeField] private UIButton keepBtn;
    [SerializeField] private UIButton sellBtn;
    PlayerTalismanViewModel viewModel;
    TalismanStateData stateData;

    public void Decorate (PlayerTalismanViewModel viewModel, TalismanStateData stateData)
    {
        this.viewModel = viewModel;        
        this.stateData = stateData;
        if(costLabel != null)
        {
			int sellValue = blackcomb.common.services.inventory.BlackcombInventoryLootHelpers.CalculateLootValueSellItem(GameLoader.DataManager, viewModel.SimDefinition,  viewModel.Level);
            costLabel.text = sellValue.ToString();
        }
        EventDelegate.Add (keepBtn.onClick, OnKeep);
        EventDelegate.Add (sellBtn.onClick, OnSell);
    }

    /// <summary>
    /// Uses the view model and state data saved by the last Decorate call.
    /// </summary>
    private void OnKeep()
    {
        stateData.buttonActions[0]?.Invoke(viewModel);
    }

    private void OnSell()
    {
        stateData.buttonActions[1]?.Invoke(viewModel);
    }
}

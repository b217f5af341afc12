/*
 * Sets up the power-up, evolve and equip-or-swap buttons for an unequipped talisman from its view
 * model and state data. Decorate caches each button's child label and StateCollection on first
 * use, then sets label text and visual state. Click handlers are wired only for local talismans,
 * while non-local ones get all three buttons disabled. Each handler forwards the stored view model
 * to the matching slot of stateData.buttonActions, so Decorate must run before any click.
 */
using UnityEngine;

//Editor Widget to handle the buttons that appear when clicking on an unequipped Talisman's icon
public class UnequippedTalismanButtonDecorator : MonoBehaviour, ITalismanInfoDecorator
{
    [SerializeField] UIButton powerUpBtn;
    [SerializeField] UIButton evolveBtn;
    [SerializeField] UIButton equipSwapBtn;

    UILabel powerUpLabel;
    UILabel evolveLabel;
    UILabel equipSwapLabel;

    StateCollection powerUpStateCollection;
    StateCollection evolveStateCollection;
    StateCollection equipSwapStateCollection;

    PlayerTalismanViewModel viewModel;
    TalismanStateData stateData;

    public void Decorate(PlayerTalismanViewModel viewModel, TalismanStateData stateData)
    {
        if (viewModel == null)
        {
            GARLETORDebug.LogError("Null viewmodel");
            return;
        }

        this.viewModel = viewModel;
        this.stateData = stateData;

        // Looked up once and reused on later Decorate calls.
        powerUpLabel = powerUpLabel ?? powerUpBtn.GetComponentInChildren<UILabel>();
        evolveLabel = evolveLabel ?? evolveBtn.GetComponentInChildren<UILabel>();
        equipSwapLabel = equipSwapLabel ?? equipSwapBtn.GetComponentInChildren<UILabel>();

        powerUpStateCollection = powerUpStateCollection ?? powerUpBtn.GetComponentInChildren<StateCollection>(true);
        evolveStateCollection = evolveStateCollection ?? evolveBtn.GetComponentInChildren<StateCollection>(true);
        equipSwapStateCollection = equipSwapStateCollection ?? equipSwapBtn.GetComponentInChildren<StateCollection>(true);

        powerUpLabel.text = viewModel.IsMaxLevel
            ? TalviNia.LocManager.Instance.GetLocString("[STR_MODIFIER_MAXLVL]")
            : TalviNia.LocManager.Instance.GetLocString("[STR_TALISMANINFO_POWER_UP]");

        // Evolve stays available up to star level 4; at 5 or above the label shows the max-star
        // text and the button is disabled.
        evolveLabel.text = (viewModel.StarLevel <= 4L)
            ? TalviNia.LocManager.Instance.GetLocString("[STR_EVOLVE_TALISMAN_BTN]")
            : TalviNia.LocManager.Instance.GetLocString("[STR_MAXSTARLVL_LABEL]");

        equipSwapLabel.text = stateData.isSwappable
            ? TalviNia.LocManager.Instance.GetLocString("[STR_SWAP_TALISMAN_BTN]")
            : TalviNia.LocManager.Instance.GetLocString("[STR_EQUIP_TALISMAN_BTN]");

        // Only a local talisman at max level shows the disabled power-up state; a non-local one
        // shows the enabled state, but its button is still disabled below.
        powerUpStateCollection.SetState((viewModel.isLocal && viewModel.IsMaxLevel) ? UIConstants.DISABLED_STATE : UIConstants.ENABLED_STATE, false);
        evolveStateCollection.SetState((viewModel.isLocal && (viewModel.StarLevel <= 4L)) ? UIConstants.ENABLED_STATE : UIConstants.DISABLED_STATE, false);
        equipSwapStateCollection.SetState((viewModel.isLocal && stateData.isSwappable) ? UIConstants.ENABLED_STATE : UIConstants.DISABLED_STATE, false);

        powerUpBtn.isEnabled = viewModel.isLocal;
        evolveBtn.isEnabled = viewModel.isLocal;
        equipSwapBtn.isEnabled = viewModel.isLocal;

        // Non-local talismans stop here with every button disabled and no handlers added.
        if (!viewModel.isLocal)
        {
            return;
        }

        powerUpBtn.isEnabled = !viewModel.IsMaxLevel;
        evolveBtn.isEnabled = (viewModel.StarLevel <= 4L);

        EventDelegate.Add(powerUpBtn.onClick, OnPowerUp);
        EventDelegate.Add(evolveBtn.onClick, OnEvolve);

        // Cleared so the button runs only one of OnSwap or OnEquip, matching the current
        // isSwappable.
        equipSwapBtn.onClick.Clear();
        if (stateData.isSwappable)
        {
            EventDelegate.Add(equipSwapBtn.onClick, OnSwap);
        }
        else
        {
            EventDelegate.Add(equipSwapBtn.onClick, OnEquip);
        }
    }

    void OnPowerUp()
    {
        // Because of the null-conditional call, an empty action slot makes the click do nothing.
        stateData.buttonActions[(int)TalismanButtonType.PowerUp]?.Invoke(viewModel);
    }

    void OnEvolve()
    {
        stateData.buttonActions[(int)TalismanButtonType.Evolve]?.Invoke(viewModel);
    }

    void OnEquip()
    {
        stateData.buttonActions[(int)TalismanButtonType.Equip]?.Invoke(viewModel);
    }

    void OnSwap()
    {
        stateData.buttonActions[(int)TalismanButtonType.Swap]?.Invoke(viewModel);
    }
}

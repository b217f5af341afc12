using System;
using TalviNia.Tags;
using UnityEngine;

// Class: TalismanInfoPanel
//
// Shows a talisman (its decorators fill name, level, stats, effect and
// buttons) with the buttons for what can be done with it: on a character's
// talisman panel, power up / evolve / remove (equipped) or power up / evolve /
// equip / swap (not equipped); on a loot screen, keep / sell.
//
public class TalismanInfoPanel : MonoBehaviour
{
    // Whether this panel shows the talisman equipped in the selected slot.
    public bool PanelForEquipped;

    public event Action<PlayerTalismanViewModel> OnTalismanConfigured;
    public event Action<PlayerTalismanViewModel> OnSellConfirmed;

    private Action onClose;

    public PlayerTalismanViewModel TalismanViewModel { get; private set; }

    public void Configure(PlayerTalismanViewModel model, TalismanPanel talismanPanel, Action onClose = null)
    {
        TalismanStateData stateData = new TalismanStateData();
        stateData.isSwappable = talismanPanel.isTalismanSwappable();
        if (talismanPanel.CurrentTalismanSlot != null)
        {
            stateData.slotState = talismanPanel.CurrentTalismanSlot.SlotState;
        }
        if (PanelForEquipped)
        {
            stateData.buttonActions = new Action<PlayerTalismanViewModel>[]
            {
                talismanPanel.OnPowerUpTalisman,
                talismanPanel.OnEvolveTalisman,
                talismanPanel.OnRemoveTalisman,
            };
        }
        else
        {
            stateData.buttonActions = new Action<PlayerTalismanViewModel>[]
            {
                talismanPanel.OnPowerUpTalisman,
                talismanPanel.OnEvolveTalisman,
                talismanPanel.OnEquipTalisman,
                talismanPanel.OnSwapTalismans,
            };
        }
        Show(model, stateData, onClose);
    }

    // The panel of a talisman just won: keep it, or sell it at once.
    public void Configure(PlayerTalismanViewModel model, Action onClose = null)
    {
        TalismanStateData stateData = new TalismanStateData();
        stateData.buttonActions = new Action<PlayerTalismanViewModel>[]
        {
            Keep,
            Sell,
        };
        Show(model, stateData, onClose);
    }

    private void Show(PlayerTalismanViewModel model, TalismanStateData stateData, Action onClose)
    {
        TalismanViewModel = model;
        this.onClose = onClose;
        gameObject.SetActive(true);

        foreach (MonoBehaviour behaviour in GetComponentsInChildren<MonoBehaviour>(true))
        {
            ITalismanInfoDecorator decorator = behaviour as ITalismanInfoDecorator;
            if (decorator != null)
            {
                decorator.Decorate(model, stateData);
            }
        }

        if (OnTalismanConfigured != null)
        {
            OnTalismanConfigured(model);
        }
    }

    private void Keep(PlayerTalismanViewModel model)
    {
        Close();
    }

    private void Sell(PlayerTalismanViewModel model)
    {
        bool sold = BlackcombOnlineManager.Instance.Client.InventoryClient.SellItem(model.ItemDTO.id, 1, BlackcombOnlineManager.Instance.DataVersionProvider);
        if (sold && OnSellConfirmed != null)
        {
            OnSellConfirmed(model);
        }
        Close();
    }

    [RagTagButton("Close_Btn")]
    public void Close()
    {
        gameObject.SetActive(false);
        Action callback = onClose;
        onClose = null;
        if (callback != null)
        {
            callback();
        }
    }
}

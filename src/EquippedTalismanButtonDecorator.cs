/*
 * Sets up the power-up, evolve and remove buttons for an equipped talisman and sends their clicks
 * to stateData.buttonActions at index 0, 1 and 2. Button labels and state collections are looked
 * up from each button's children the first time and then reused. A talisman that is not local gets
 * all three buttons disabled and no click handlers. The handlers read the view model and state
 * data saved by the last Decorate call, so Decorate must run before any click.
 */
using UnityEngine;

public class EquippedTalismanButtonDecorator : MonoBehaviour, ITalismanInfoDecorator
{
    [SerializeField] private UIButton powerUpBtn;
    [SerializeField] private UIButton evolveBtn;
    [SerializeField] private UIButton removeBtn;
    private UILabel powerUpLabel;
    private UILabel evolveLabel;
    StateCollection powerUpStateCollection;
    StateCollection evolveStateCollection;
    PlayerTalismanViewModel viewModel;
    TalismanStateData stateData;
    public void Decorate(PlayerTalismanViewModel viewModel, TalismanStateData stateData)
    {
        if (viewModel == null)
        {
            GARLETORDebug.LogError("field 'viewModel' not set.");
            return;
        }        
        this.viewModel = viewModel;        
        this.stateData = stateData;
        // The ?? keeps the first lookup, so later Decorate calls skip the child search.
        powerUpLabel = powerUpLabel ?? powerUpBtn.GetComponentInChildren<UILabel>();
        evolveLabel = evolveLabel ?? evolveBtn.GetComponentInChildren<UILabel>();
        // Passing true lets the search find a StateCollection on an inactive child.
        powerUpStateCollection = powerUpStateCollection ?? powerUpBtn.GetComponentInChildren<StateCollection>(true);
        evolveStateCollection = evolveStateCollection ?? evolveBtn.GetComponentInChildren<StateCollection>(true);

        powerUpLabel.text = viewModel.IsMaxLevel ? TalviNia.LocManager.Instance.GetLocString("MAX") : TalviNia.LocManager.Instance.GetLocString("Power Up");
		// Evolve stays offered up to star level 4. At star level 5 or above the label reads MAX
		// and the button is disabled further down.
		evolveLabel.text = viewModel.StarLevel <= 4 ? TalviNia.LocManager.Instance.GetLocString("Evolve") : TalviNia.LocManager.Instance.GetLocString("MAX");

        powerUpStateCollection.SetState(viewModel.isLocal && viewModel.IsMaxLevel ? "active" : "inactive", false);
        evolveStateCollection.SetState(viewModel.isLocal && viewModel.StarLevel <= 4 ? "active" : "inactive", false);

        powerUpBtn.isEnabled = viewModel.isLocal;
        evolveBtn.isEnabled = viewModel.isLocal;
        removeBtn.isEnabled = viewModel.isLocal;        
        // Returning here means non-local talismans never get click handlers.
        if(!viewModel.isLocal)
            return;
        powerUpBtn.isEnabled = !viewModel.IsMaxLevel;
        evolveBtn.isEnabled = viewModel.StarLevel <=4;
        // Remove is enabled unless the slot is AVAILABLE or LOCKED.
        removeBtn.isEnabled = !(stateData.slotState == TalismanSlot.State.AVAILABLE || stateData.slotState == TalismanSlot.State.LOCKED);

        EventDelegate.Add(powerUpBtn.onClick, OnPowerUp);
        EventDelegate.Add(evolveBtn.onClick, OnEvolve);
        EventDelegate.Add(removeBtn.onClick, OnRemove);
    }

    void OnPowerUp()
    {        
        // The ?. skips a slot in buttonActions that holds null.
        stateData.buttonActions[0]?.Invoke(viewModel);
    }

    void OnEvolve()
    {
        stateData.buttonActions[1]?.Invoke(viewModel);
    }

    void OnRemove()
    {
        stateData.buttonActions[2]?.Invoke(viewModel);
    }
}

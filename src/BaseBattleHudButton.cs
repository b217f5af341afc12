using TalviNia.Tags;
using System;
using UnityEngine;

public class BaseBattleHudButton : PressAndHoldButton
{

    public UILabel contextualValueLabel;

    [RagTag("EnergyContainer")]
    GameObject energyContainer;
    [RagTag("DisabledEffect")]
    GameObject diabledEffect; 
    [RagTag("LockEffect")]
    GameObject lockEffect;

    AbilityViewModel abilityModel = null;
    public AbilityViewModel Model { get { return abilityModel; } }
    private AbilityView abilityView;

    /// <summary>
    /// Unity's Awake method.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        abilityView = GetComponentInChildren<AbilityView>();
    }

    public void Configure(AbilityViewModel aModel, Action OnClick)
    {
        abilityModel = aModel;
        OnClickAction = OnClick;
        SetAbilityView();

        SetContextualValueLabel(string.Empty);
    }

    public void SetAbilityView()
    {
        if (abilityModel.Cost == 0 && energyContainer != null)
        {
            //If there is no cost we want to hide the cost
            abilityView.displayCost = false;
            energyContainer.SetActive(false);
        }
        else if (abilityModel.Cost > 0 && energyContainer != null)
        {
            //If there is cost we want to show the cost
            abilityView.displayCost = true;
            energyContainer.SetActive(true);
        }

        // display name of the ability or item was decided not to show it on the ability hud in the battle scene
        abilityView.displayName = false;

        abilityView.Configure(abilityModel);
    }

    public override void Enable(bool enable)
    {
		if (!IsEnabledOverride && enable)
			return;

        //We don't want to client side disable enabled buttons
        base.Enable(enable);

        //Change layout of the button
        if ((bool)abilityView)
            abilityView.DisabledLayout(!enable);
    }

    protected virtual void OnClickBehavior()
    {
        OnClickAction.Invoke();
    }

    public void Lock(bool locked)
    {
        if (lockEffect != null)
            lockEffect.SetActive(locked);
    }

    public void Show(bool setActive)
    {
		if (!IsEnabledOverride && setActive)
			return;

        gameObject.SetActive(setActive);

        if(lockEffect != null && !setActive)
            lockEffect.SetActive(false);
    }

    public void SetContextualValueLabel(string text)
    {
        if (contextualValueLabel != null)
            contextualValueLabel.text = text;
    }
}

/*
 * Wraps a press-and-hold button around a child AbilityView. Awake caches the view, and Configure
 * fills it from an ability model with its name hidden, so Awake must run first.
 */
using UnityEngine;

public class ReplayActionListElement : PressAndHoldButton
{
    //Vars
    private AbilityViewModel abilityModel;
    private AbilityView      abilityView;

    protected override void Awake()
    {
        base.Awake();

        //Update view
        abilityView = GetComponentInChildren<AbilityView>();
    }

    public void Configure(AbilityViewModel aModel)
    {
        //Assigned model value
        abilityModel = aModel;

        //Update view
        abilityView.displayName = false;
        abilityView.Configure(abilityModel);
    }
}

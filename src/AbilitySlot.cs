/*
 * Shows one ability in a UI slot and reports taps or long holds on it to a callback. Awake creates
 * the child view that both Configure overloads fill, and Reset empties the slot again. OnPress
 * starts a press, and the action fires once, on the click or from Update once the hold passes a
 * threshold, whichever comes first.
 */
using UnityEngine;
using System;
using Lornetro;
using TalviNia.Tags;

public partial class AbilitySlot : MonoBehaviour 
{
	[RagTag( "LockedSprite" )]
	UISprite lockedSprite;

	[RagTag( "Disabled_Sprite" )]
	UISprite disabledSprite;

	/// <summary>
	/// Set by OnPress and cleared before each ClickAction call, so one press fires the action at
	/// most once.
	/// </summary>
	bool isBeingPressed;
	float pressTime;
	bool completedAction;

	[SerializeField]
	GameObject abilityViewPrefab;

	AbilityView abilityView;

    AbilityViewModel abilityModel;

	Action<AbilityViewModel> onClickAbilityAction;
    
    public AbilitySlotType Type
    {
        get { return type; }
    }

	void Awake()
	{
		// The view is created here, so Awake must run before either Configure overload or Reset
		// uses abilityView.
		GameObject abilityViewGO = GameObject.Instantiate( abilityViewPrefab ) as GameObject;
		abilityViewGO.transform.parent = transform;
		abilityViewGO.transform.localPosition = Vector3.zero;
		abilityViewGO.transform.localScale = new Vector3( 0.65f, 0.65f, 0.65f );
		abilityView = abilityViewGO.GetComponent<AbilityView>();
	}

    public void Configure( CharacterAbilityViewModel abilityModel, Action<CharacterAbilityViewModel> onClick)
    {
        gameObject.SetActive( true );

		this.abilityModel = abilityModel;

        if (abilityModel.HasLevelInfo)
        {
            abilityView.displayLevel = true;
        }
		else
        {
            abilityView.displayLevel = false;
        }

		abilityView.gameObject.SetActive( true );
		abilityView.Configure( abilityModel );

		lockedSprite.gameObject.SetActive( abilityModel.IsLocked );
		disabledSprite.gameObject.SetActive( false );

        onClickCharacterAbilityAction = onClick;
    }

	public void Configure( AbilityViewModel abilityModel, Action<AbilityViewModel> onClick)
	{
		gameObject.SetActive( true );

		this.abilityModel = abilityModel;
        
        abilityView.displayLevel = false;

		abilityView.gameObject.SetActive( true );
		abilityView.Configure( abilityModel );

		lockedSprite.gameObject.SetActive( false );
		disabledSprite.gameObject.SetActive( false );

		onClickAbilityAction = onClick;
	}

	public void OnClick()
	{
		if ( isBeingPressed )
		{
			pressTime = Time.time;
			isBeingPressed = false;
			ClickAction();
		}
	}

	void ClickAction()
	{
        // The exact type check sends a CharacterAbilityViewModel to the character callback, and
        // any other model, including a subclass of it, to the general one; after Reset the model
        // is null and nothing fires.
        if (abilityModel != null &&
            abilityModel.GetType() == typeof( CharacterAbilityViewModel ))
		    onClickCharacterAbilityAction( abilityModel as CharacterAbilityViewModel );
        else if(abilityModel != null)
            onClickAbilityAction(abilityModel);
	}

	public void OnPress( bool press )
	{
		if ( press )
		{
			pressTime = Time.time;
			isBeingPressed = true;
		}
	}

	public void Reset()
	{
		onClickAbilityAction = null;
		onClickCharacterAbilityAction = null;

		lockedSprite.gameObject.SetActive( false );
		disabledSprite.gameObject.SetActive( true );

		abilityView.gameObject.SetActive( false );

        abilityModel = null;
	}

	void Update()
	{
		if ( isBeingPressed )
		{
			float timeHeldDown = Time.time - pressTime;
			// The threshold is in seconds, as Time.time is: a TapHoldDisplayTime of 50 fires after
			// a hold longer than 0.5 s, and the OnClick that follows then does nothing.
			if ( timeHeldDown > GlobalVars.TapHoldDisplayTime / 100f )
			{
				isBeingPressed = false;
				ClickAction();
			}
		}
	}
}

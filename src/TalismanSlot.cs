/*
 * Drives one talisman slot in the UI. Awake creates a child talisman view from the prefab.
 * Configure fills the slot with a talisman and marks it UNAVAILABLE, and Reset empties the slot
 * with a given state and hides the view. Every state change goes through SlotState, whose setter
 * switches between the locked sprite and the background sprite. Configure, Reset and RefreshUI
 * each raise pnTalismanSlotConfigured with the current model, or with null after Reset. A click is
 * forwarded to the callback passed to the most recent Configure or Reset.
 */
using TalviNia.Tags;
using Lornetro;
using System;
using UnityEngine;

public partial class TalismanSlot : MonoBehaviour {
    [RagTag("LockedSprite")]
    GameObject lockedSprite;
    [RagTag("TalismanSlotBG_Sprite")]
    UISprite slotBGSprite;
    [RagTag("TalismanSlotSelectedSprite")]
    UISprite slotSelectedSprite;

    UISprite talismanSlotBg;

    Action<TalismanSlot> onClick;
    public event Action<PlayerTalismanViewModel> pnTalismanSlotConfigured;

    [SerializeField] private GameObject talismanViewPrefab;
    private TalismanView talismanView;

    public State SlotState {
        get {
            return slotState;
        }
        private set {
            slotState = value;
            UpdateUI( value );
        }
    }

    public int SlotId { get; private set; }

    /// <summary>
    /// Derived from the id, for example SlotId 103 gives tier 2. The result is not range-checked.
    /// </summary>
    public int UnlockTier {
        get {
            return SlotId - 101;
        }
    }

    public PlayerTalismanViewModel TalismanModel { get; private set; }

    void Awake() {
        GameObject talismanViewInstance = Instantiate( talismanViewPrefab );
        // Assigning transform.parent keeps the world transform, so the local position and scale
        // are reset to place the view at the slot's origin.
        talismanViewInstance.transform.parent = transform;
        talismanViewInstance.transform.localPosition = Vector3.zero;
        talismanViewInstance.transform.localScale = Vector3.one;

        talismanView = talismanViewInstance.GetComponent<TalismanView>();
        talismanView.displayName = false;
    }

    public void Configure( PlayerTalismanViewModel talismanModel, Action<TalismanSlot> onClick ) {
        this.onClick = onClick;
        this.TalismanModel = talismanModel;

        this.talismanView.gameObject.SafeSetActive( true );
        this.talismanView.transform.localPosition = Vector3.zero;
        this.talismanView.Configure( talismanModel );

        // A filled slot is always set to UNAVAILABLE, whatever its earlier state was.
        SlotState = State.UNAVAILABLE;

        if( null != pnTalismanSlotConfigured ) {
            pnTalismanSlotConfigured( talismanModel );
        }
    }

    public void Reset( State state, Action<TalismanSlot> onClick ) {
        SlotState = state;
        TalismanModel = null;

        this.talismanView.gameObject.SafeSetActive( false );

        this.onClick = onClick;

        if( null != pnTalismanSlotConfigured ) {
            pnTalismanSlotConfigured( null );
        }
    }

    public void UpdateUI( State slotState ) {

        if( slotState == State.LOCKED ) {
            lockedSprite.SafeSetActive( true );
            slotBGSprite.gameObject.SafeSetActive( false );
        } else {
            lockedSprite.SafeSetActive( false );
            slotBGSprite.gameObject.SafeSetActive( true );
        }
    }

    public void RefreshUI() {
        // An empty slot has nothing to redraw, so it returns without raising the event.
        if( null == TalismanModel ) {
            return;
        }

        talismanView.Configure( TalismanModel );

        if( null != pnTalismanSlotConfigured ) {
            pnTalismanSlotConfigured( TalismanModel );
        }
    }

    public void SetAffinityAndSlot( SimItemAffinityTypes affinityType, int slotId ) {
        slotAffinityType = affinityType;
        slotBGSprite.color = UIConstants.colorPerAffinity[affinityType];
        slotSelectedSprite.color = UIConstants.colorPerAffinityWhite[slotAffinityType];
        SlotId = slotId;
    }

    public void SetSelected( bool isSelected ) {
        if( isSelected ) {
            // Selecting a slot notifies the tutorial manager on every call, not only the first.
            slotSelectedSprite.color = new Color( 0.0f, 159f / 255f, 1.0f );
            BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent( BlackcombTutorialButtonStrings.TALISMAN_SLOT_SELECTED );
        } else {
            // Free slots use a fixed grey when unselected instead of an affinity colour.
            if( slotAffinityType == SimItemAffinityTypes.FreeSlot ) {
                slotSelectedSprite.color = new Color( 84f / 255f, 84f / 255f, 84f / 255f );
            } else {
                slotSelectedSprite.color = UIConstants.colorPerAffinityWhite[slotAffinityType];
            }
        }
    }

    public void OnClick() {
        if( null != onClick ) {
            // Does nothing when no callback has been supplied.
            onClick( this );
        }
    }

}

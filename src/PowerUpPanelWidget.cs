/*
 * Drives the power-up panel for a character or talisman. Configure picks which view to show and
 * resets the cost and VFX. OnMaterialsChanged recomputes the cost and XP preview from the chosen
 * materials, and the power-up button runs a guarded sequence. Powerup checks the quantity held of
 * item definition 3002 against the cost, then UpgradeModelCoroutine applies the upgrade, waits
 * briefly and starts the particle, stat and XP animations. The lightning tween's finish callback,
 * or closing the screen mid-upgrade, calls CompletePowerUp, which raises the result events and
 * clears the upgrading flag that blocks the clear and power-up buttons while an upgrade plays out.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Lornetro.Events;
using blackcomb.common.random;
using blackcomb.common.services.inventory;
using blackcomb.common.versioning;
using Lornetro;
using online.common.services.itemtx;
using TalviNia;
using TalviNia.Tags;

public class PowerUpPanelWidget : UpgradePanelWidget
{
    [RagTag(RagTags.ItemName_Label)]
    private UILabel                             itemNameLabel           = null;

    [RagTag(RagTags.Character_Class_Sprite)]
    private UISprite                            characterClassSprite    = null;

    /// <summary>
    /// Each event starts with an empty delegate, so the class can invoke it without a null check
    /// even when nothing has subscribed.
    /// </summary>
    public event Action OnResetPress            = delegate { };
    public event Action OnPowerUpSuccess        = delegate { };
    public event Action OnPowerUpStart          = delegate { };

    [RagTag(RagTags.PowerUp_Btn)]
    private UIButton                            powerUpButton           = null;

    [RagTag(RagTags.Clear_Btn)]
    private UIButton                            clearButton             = null;

    [RagTag(RagTags.Price_Label)]
    private UILabel                             priceLabel              = null;

    [RagTag(RagTags.VFX_Trigger)]
    private GameObject                          powerUpTrigger          = null;    

    [RagTag(RagTags.VFX_UI_XPBarGrow)]
    private ParticleSystem                      lightningParticles      = null;

    [RagTag(RagTags.VFX_UI_Button_Electric)]
    private GameObject                          buttonElectricVFX      = null;

    [SerializeField]
    private MaterialsScrollableList             scrollableList          = null;

    [SerializeField]
    private TweenPosition                       lightningTweenPosition  = null;

    [SerializeField]
    private GameObject                          characterViewPrefab     = null;
    [SerializeField]
    private GameObject                          talismanViewPrefab      = null;

    [SerializeField]
    private GameObject                          characterViewContainer  = null;
    [SerializeField]
    private GameObject                          talismanViewContainer   = null;

    private CharacterView                       characterView           = null;
    private TalismanView                        talismanView            = null;

    /// <summary>
    /// Cost of the current material selection as computed in OnMaterialsChanged; it is zero after
    /// Configure, and any value above zero is what enables the power-up and clear buttons.
    /// </summary>
    private long                                recipeValue             = 0L;

    /// <summary>
    /// True from the first step of UpgradeModelCoroutine until CompletePowerUp finishes; OnEnable
    /// clears it so a panel shown again after being disabled mid-upgrade accepts input again.
    /// </summary>
    private bool                                upgrading               = false;
    
    public bool IsUpgrading
    {
        get { return upgrading; }
    }

    /// <summary>
    /// Instantiates each view once under its container, so both exist before either Configure
    /// overload switches between them and calls their Configure.
    /// </summary>
    private void Awake()
    {
        if (characterView == null)
        {
            characterView = NGUITools.AddChild(characterViewContainer, characterViewPrefab).GetComponent<CharacterView>();
        }

        if (talismanView == null)
        {
            talismanView = NGUITools.AddChild(talismanViewContainer, talismanViewPrefab).GetComponent<TalismanView>();
        }          
    }

    private void Start()
    {      
        // When the XP bar tween ends, the VFX trigger object is switched on.
        expBar.onTweenFinished = delegate { powerUpTrigger.SetActive(true); };

        // The lightning tween's finish is the normal end of an upgrade: the particles are hidden
        // and stopped, the tween is rewound so it can play again, and CompletePowerUp raises the
        // result events.
        lightningTweenPosition.onFinished.Add(new EventDelegate(delegate()
        {
            lightningParticles.gameObject.SetActive(false);
            lightningParticles.Stop(true);
            lightningTweenPosition.ResetToBeginning();
            CompletePowerUp();
        }));
    }
    
    private void OnEnable()
    {
        upgrading = false;
    }

    private IEnumerator OnExpAnimationFinish()
    {
        powerUpTrigger.SetActive(true);
        
        while (lightningTweenPosition.enabled)
            yield return null;
    }

    /// <summary>
    /// Resets all upgrade VFX and the cost, and shows the character view and class icon while
    /// hiding the talisman view. It then previews zero XP and, because recipeValue is now 0, leaves
    /// both buttons disabled.
    /// </summary>
    public void Configure(PlayerCharacterViewModel characterModel) 
    {
        lightningParticles.gameObject.SetActive(false);
        lightningParticles.Stop(true);
        buttonElectricVFX.SetActive(false);
        this.model                                      = characterModel;
        recipeValue                                     = 0L;
        characterView.gameObject.SafeSetActive(true);
        talismanView.gameObject.SafeSetActive(false);
        characterView.Configure(characterModel);
        characterClassSprite.gameObject.SetActive(true);
        characterClassSprite.spriteName                 = UIConstants.classIcons[characterModel.Class];
        itemNameLabel.text                              = characterModel.Name;

        ConfigureUsingUpgradeData(0);
        ConfigureButtons();
    }

    /// <summary>
    /// Same steps as the character overload, except that the class sprite is hidden instead of
    /// being filled from the model.
    /// </summary>
    public void Configure(PlayerTalismanViewModel talismanModel)
    {
        lightningParticles.gameObject.SetActive(false);
        lightningParticles.Stop(true);
        buttonElectricVFX.SetActive(false);
        this.model                                      = talismanModel;
        recipeValue                                     = 0L;
        talismanView.gameObject.SafeSetActive(true);
        characterView.gameObject.SafeSetActive(false);
        talismanView.Configure(talismanModel);
        itemNameLabel.text                              = talismanModel.Name;
        characterClassSprite.gameObject.SetActive(false);

        ConfigureUsingUpgradeData(0);
        ConfigureButtons();
    }

    private void ConfigureButtons()
    {
        // Example: recipeValue 0 gives an empty price label, both buttons disabled and the button
        // VFX off; recipeValue 120 shows "120" and enables both buttons.
        bool canPowerUp                                 = recipeValue > 0;
        priceLabel.text                                 = canPowerUp ? recipeValue.ToString() : string.Empty;
        powerUpButton.isEnabled                         = canPowerUp;
        clearButton.isEnabled                           = canPowerUp;
        buttonElectricVFX.SetActive(canPowerUp);
    }

    /// <summary>
    /// Recomputes the cost and XP gain for the given material references through
    /// BlackcombInventoryLootHelpers, using the model's affinity and a random provider built from
    /// the item's instance id and roll sequence. It then refreshes the buttons, the price and the
    /// XP preview.
    /// </summary>
    public void OnMaterialsChanged(ItemTxCommandPowerUp.ItemReference[] itemReferences)
    {        
        recipeValue                                     = 0L;
        long xpTotal                                    = 0L;
        long xpLevel                                    = 0L;
        long cost;
        // Affinity stays None unless the model is a talisman or character view model.
        SimItemAffinityTypes affinityType               = SimItemAffinityTypes.None;
        if (model is TalismanViewModel)
        {
            affinityType                                = (model as TalismanViewModel).Affinity;
        }
        else if (model is CharacterViewModel)
        {
            affinityType                                = (model as CharacterViewModel).Affinity;
        }
        int rollSequence                                = BlackcombInventoryLootHelpers.GetRollSequenceFromItemDTO(InventoryTools.GetItemInstanceById(model.ItemInstanceId));
        HashExRandomProvider randomProvider             = new HashExRandomProvider(model.ItemInstanceId, rollSequence);
        IDataVersionProvider dvp                        = BlackcombOnlineManager.Instance.DataVersionProvider;
        BlackcombInventoryLootHelpers.CalculatePowerUpGoldCostAndXPGain(itemReferences, GameLoader.DataManager, randomProvider, out cost, out xpTotal, out xpLevel, affinityType, dvp);
        recipeValue                                     = cost;
        ConfigureButtons();
        // Written after ConfigureButtons, so the label shows the number even when the cost is 0
        // and ConfigureButtons had blanked it.
        priceLabel.text                                 = recipeValue.ToString();
        // The XP total is narrowed to int for the preview.
        ConfigureUsingUpgradeData((int)xpTotal);
    }

    [RagTagButton(RagTags.Clear_Btn)]
    public void OnClearBtnClick()
    {
        // Ignored while upgrading; otherwise subscribers are asked to reset the selection.
        if (!upgrading)
        {
            OnResetPress();
        }
    }

    [RagTagButton(RagTags.PowerUp_Btn)]
    public void OnPowerUpClick()
    {
        // Same upgrading guard as the clear button, so a second click during an upgrade does
        // nothing.
        if (!upgrading)
        {
            var activeMaterial                                     = scrollableList.GetActiveMaterial();

            // An evolution material of type Echoes needs confirmation first: the warning popup
            // runs Powerup only from its confirm callback, so if the popup is dismissed without
            // confirming, nothing is spent.
            if(activeMaterial != null && activeMaterial.materialModel.IsEvoMaterial && activeMaterial.materialModel.Type == SimDataTypes.Echoes)
            {
                ScreenManager.Instance.PushScreen<WarningPopup>().FillTemp(
                    activeMaterial.materialModel.ItemDTO,
                    LocManager.Instance.GetLocString(STR.UI_POWERUP_ESOA_HEADER),
                    LocManager.Instance.GetLocString(STR.UI_POWERUP_ESOA_TEXT),
                    false,
                    LocManager.Instance.GetLocString(STR.UI_POWERUP_ESOA_CONFIRM),
                    () => this.Powerup());
            }
            else
            {
                Powerup();
            }            
        }
    }

    private void Powerup()
    {
        // Looks up the first held instance of item definition 3002; its quantity is the balance
        // that the cost is checked against.
        var gemItemInstance = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(3002L);
        // With no instance the balance counts as 0. Example: quantity 50 and cost 80 give -30,
        // which fails the check and shows a shortfall of 30 in the popup; quantity 80 gives 0,
        // which passes.
        long usableGemQuantity = gemItemInstance == null ? -recipeValue : gemItemInstance.quantity - recipeValue;
        if(usableGemQuantity >= 0)
        {
            // The spend event is sent before the upgrade coroutine starts, with the cost cast to
            // int.
            Singleton<EventBus>.Instance.Send(new OnGoldSpentEvent(
                InventoryTools.GetItemInstanceById(this.model.ItemInstanceId),
                (int)recipeValue,
                ""));
            StartCoroutine(UpgradeModelCoroutine());
        }
        else
        {
            // Balance too low: the popup's purchase action opens the store screen with the store
            // catalogs.
            ScreenManager.Instance.PushScreen<GenericPopupTwo>().FillTemp(
                LocManager.Instance.GetLocString(STR.NOT_ENOUGH_GEMS),
                LocManager.Instance.GetSubstitutedLocString(STR.BUY_MORE_COSTS, new string[] { STR.GEM }, new object[] { Mathf.Abs(usableGemQuantity) }, true),
                LocManager.Instance.GetLocString(STR.PURCHASE),
                null,
                LocManager.Instance.GetLocString(STR.CLOSE_POPUP),
                () =>
                {
                    ScreenManager.Instance.PushScreen<RealMoneyStoreScreen2>().Setup(StoreHelper.GetStoreCatalogs());
                });
        }
    }

    private IEnumerator UpgradeModelCoroutine()
    {
        // Set before the first yield, and StartCoroutine runs up to that yield at once, so the
        // guards in the button handlers apply in the same frame as the click.
        upgrading                                       = true;
        // The upgrade is applied to the model first, with the references currently in the
        // scrollable list; ModelChanged follows only after the 0.3 second wait.
        model.ModelUpgrade(scrollableList.GetPowerUpItemReferences());
        yield return new WaitForSeconds(0.3f);
        model.ModelChanged();
        Singleton<NotificationService>.Instance.SaveNotifications();
        lightningParticles.gameObject.SetActive(true);
        lightningParticles.Play(true);
        AnimateStats();
        AnimateXp();
        // OnPowerUpStart fires only after the animations have been started, not at the moment of
        // the click.
        OnPowerUpStart();
    }


    [RagTagButton(RagTags.Close_Btn)]
    public void OnClose()
    {
        // Closing mid-upgrade finishes it right away, so the success and reset events still fire
        // before the screen is popped.
        if (upgrading)
        {
            CompletePowerUp();
        }

        ScreenManager.Instance.PopScreen();
    }

    public void CompletePowerUp()
    {
        // Skips any remaining XP bar animation, so the bar ends in its final state even when
        // completion comes early from OnClose.
        if (!expBar.TweenFinished)
        {
            expBar.FinishTween();
        }

        buttonElectricVFX.gameObject.SetActive(false);
        powerUpTrigger.SetActive(false);

        // Success is raised only when completion follows a real upgrade, while OnResetPress is
        // raised in every case. upgrading is cleared last, so handlers of both events still see it
        // as true.
        if (upgrading)
        {
            OnPowerUpSuccess();
        }
        OnResetPress();
        upgrading                                       = false;
    }
}

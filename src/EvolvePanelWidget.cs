/*
 * Drives an evolve panel for either a character or a talisman. Configure records the type, shows
 * the matching info container, points the shared ingredient grid and labels at the echo or rune
 * arrays, then fills the before/after views, the ingredient slots and the evolve button state. A
 * click on evolve compares the held quantity of item definition 3002 with the recipe price. It
 * then either evolves through the model or opens a not-enough-currency popup that offers the
 * store. A successful evolve plays the VFX for vfxLength and fires OnEvolutionSuccess. Characters
 * then move on to a presentation screen.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using PathologicalGames;
using Lornetro;
using TalviNia.Tags;
using TalviNia;
using online.common.services.itemtx;

public class EvolvePanelWidget : UpgradePanelWidget {

    public bool Evolving { get; private set; }
    /// <summary>
    /// Set by each Configure overload. It picks the tooltip text in OnInfoClick and whether
    /// EvolveCoroutine blocks input and shows the presentation.
    /// </summary>
    private EvolveType evolveType;

    [SerializeField] GameObject characterInfoContainer;
    [SerializeField] GameObject talismanInfoContainer;

    [SerializeField] CharacterView [] characterViews;
    [SerializeField] TalismanView [] talismanViews;

    [SerializeField] EchoView [] echoesViews;
    [SerializeField] RuneView [] runeViews;


    [SerializeField] GameObject[] characterViewContainer;
    [SerializeField] GameObject[] talismanViewContainer;

    [SerializeField] float vfxLength;

    [SerializeField] UILabel[] echoLabel;
    [SerializeField] UILabel[] echoNameLabel;

    [SerializeField] UILabel[] runeLabel;
    [SerializeField] UILabel[] runeNameLabel;

    [SerializeField] GameObject toolTipPrefab;

    /////////Characters\\\\\\\
    [SerializeField] GameObject talismanPrefab;
    [SerializeField] GameObject characterPrefab;
    [SerializeField] GameObject runePrefab;
    [SerializeField] GameObject echoPrefab;

    [SerializeField] GameObject[] runeSlots;
    [SerializeField] GameObject[] echoSlots;
    [SerializeField] GameObject[] plusIcons;

    [RagTag("Evolve_Btn")]
	private UIButton evolveButton;

    [RagTag("ItemName_Label")]
	private UILabel itemNameLabel;

    [RagTag("ItemType_Label")]
	private UILabel itemDescLabel;

    [RagTag("Price_Label")]
	private UILabel priceLabel;

    /// <summary>
    /// Aliases that Configure assigns to the echo or rune arrays, so the ingredient setters write
    /// to whichever set is visible.
    /// </summary>
    private UILabel [] ingredientLabel;
    private UILabel [] ingredientNameLabel;
    private UIGrid ingredientGrid;

    [RagTag("RunesGrid")]
    private UIGrid runesGrid;
    [RagTag("EchosGrid")]
	private UIGrid echosGrid;
	[RagTag("VFX_Evolve_Trigger")]
	private GameObject vfxTrigger;
    [RagTag("VFX_UI_Button_Electric")]
    private GameObject buttonElectricVFX;
	[RagTag("InfoBtn_Effects")]
    private GameObject infoEffects;
    [RagTag("EvolveInfo_Label")]
    private UILabel evolveInfoPrimaryLabel;
    [RagTag("EvolveInfo2_Label")]
    private UILabel evolveInfoSecondaryLabel;

    public System.Action OnEvolutionSuccess = delegate {};
	public System.Action OnEvolutionClick = delegate {};

    /// <summary>
    /// Evolution price from the model. It is shown on the price label, a value of 0 disables the
    /// button, and it is compared with currency on click.
    /// </summary>
    private int recipeValue;

    private Tooltip toolTip;
    private GameObject toolTipGO;

    /// <summary>
    /// Reset to true at the start of each ingredient pass and cleared if any required quantity
    /// exceeds available stock.
    /// </summary>
    private bool hasIngredients = true;

	/// <summary>
	/// Creates only the views that were not assigned in the inspector. The loops need at least 2
	/// character and talisman views and containers, and at least 3 rune and echo views and slots.
	/// </summary>
	void Awake() {
        //add child views
        for(int i = 0; i < 2; i++) {
            if(characterViews[i] == null) {
                characterViews [i] = NGUITools.AddChild (characterViewContainer[i].gameObject, characterPrefab).GetComponent<CharacterView>();
            }

            if(talismanViews[i] == null) {
                talismanViews [i] = NGUITools.AddChild (talismanViewContainer[i].gameObject, talismanPrefab).GetComponent<TalismanView>();
            }
        }

        // The offset is applied only to rune and echo views created here, not to preassigned ones.
        Vector3 posOffset = new Vector3(-50, 60, 0);
        for(int i = 0; i < 3; i++) {
            if(runeViews[i] == null) {
                runeViews[i] = NGUITools.AddChild (runeSlots[i], runePrefab).GetComponent<RuneView>();
                runeViews[i].transform.localPosition = posOffset;
                runeViews[i].displayName = false;
                runeViews[i].hasToolTip = true;
            }

            if(echoesViews[i] == null) {
                echoesViews[i] = NGUITools.AddChild (echoSlots[i], echoPrefab).GetComponent<EchoView>();
                echoesViews[i].transform.localPosition = posOffset;
                echoesViews[i].displayName = false;
                echoesViews[i].hasToolTip = true;
            }
        }
        AddToolTip();
    }

    /// <summary>
    /// The tooltip is destroyed on every disable. Awake does not run again, so OnInfoClick
    /// recreates it before use.
    /// </summary>
    void OnDisable() {
        RemoveToolTip();
    }

    [RagTagButton("Info_Btn")]
    public void OnInfoClick() {
        // Rebuilds the tooltip each time so a fresh inactive instance is configured.
        AddToolTip();

        //get top view from popup
        UIPanel popupPanel = GetComponent<UIPanel>();
        // Nothing is shown if this object has no UIPanel. The tooltip is placed 0.1 world units
        // above the panel at the panel's depth.
        if(popupPanel != null) {
            switch(evolveType) {
                case EvolveType.CHARACTER:
                    toolTip.Configure(LocManager.Instance.GetLocString("UI_RAGNAROK_FIELDOFGRASS_TITLE"), LocManager.Instance.GetLocString("UI_RAGNAROK_FIELDOFGRASS_DESC"),
                        transform.position + new Vector3(0f, 0.1f, 0f), UIWidget.Pivot.Bottom, 0, 0, null, popupPanel.depth);
                    break;
                case EvolveType.TALISMAN:
                    toolTip.Configure(LocManager.Instance.GetLocString("UI_RAGNAROK_ELYSSIUMS_TITLE"), LocManager.Instance.GetLocString("UI_RAGNAROK_ELYSSIUMS_DESC"),
                        transform.position + new Vector3(0f, 0.1f, 0f), UIWidget.Pivot.Bottom, 0, 0, null, popupPanel.depth);
                    break;
                default:
                    break;
            }
        }
    }

    public void Configure(PlayerCharacterViewModel characterModel) {
        evolveType = EvolveType.CHARACTER;
        model = characterModel;

        characterInfoContainer.SetActive(true);
        talismanInfoContainer.SetActive(false);

        // The aliases must be set before SetCharacterIngredients writes through them.
        ingredientGrid = echosGrid;
        ingredientLabel = echoLabel;
        ingredientNameLabel = echoNameLabel;

        SetCharacters();
        SetCharacterIngredients();
        SetCharacterInfoLabel(characterModel);

        // The effects stay visible unless the model is at max level and every ingredient is in
        // stock.
        infoEffects.SetActive(!model.IsMaxLevel || !hasIngredients);

        itemNameLabel.text = characterModel.Name;

        ConfigureUsingUpgradeData(characterModel.CharacterEvolution);
    }

    public void Configure(PlayerTalismanViewModel talismanModel) {
        evolveType = EvolveType.TALISMAN;
        model = talismanModel;

        characterInfoContainer.SetActive(false);
        talismanInfoContainer.SetActive(true);

        ingredientGrid = runesGrid;
        ingredientLabel = runeLabel;
        ingredientNameLabel = runeNameLabel;

        SetTalismans();
        SetTalismanIngredients();
        SetTalismanInfoLabel(talismanModel);

        infoEffects.SetActive(!model.IsMaxLevel || !hasIngredients);

        itemNameLabel.text = talismanModel.Name;
        ConfigureUsingUpgradeData(talismanModel.EvolutionProgression);
    }

    void SetCharacters() {
        //config top
        PlayerCharacterViewModel model = this.model as PlayerCharacterViewModel;

        characterViews[0].Configure(model);
        // The bottom view shows the evolved definition when one exists. Otherwise it shows the
        // current definition again.
        if(model.HasEvolution) {
            characterViews[1].Configure(new CharacterViewModel(model.CharacterEvolution));
        } else {
            //configure bottom
            characterViews[1].Configure(new CharacterViewModel(model.ItemDefId));
        }
    }

    void SetCharacterInfoLabel(PlayerCharacterViewModel characterModel) {
        // The primary hint appears only when there is no evolution. The secondary hint stays
        // visible while below max level.
        if(characterModel.HasEvolution) {//MAX LEVEL
            evolveInfoPrimaryLabel.gameObject.SafeSetActive(false);
        } else {
            evolveInfoPrimaryLabel.gameObject.SafeSetActive(true);
            evolveInfoPrimaryLabel.text = LocManager.Instance.GetLocString("UI_RAGNAROK_EVOLUTIONREQUIRED_DESC");
        }

        if (!characterModel.IsMaxLevel) {
            evolveInfoSecondaryLabel.gameObject.SafeSetActive(true);
            evolveInfoSecondaryLabel.text = LocManager.Instance.GetLocString("UI_RAGNAROK_FIELDOFGRASS_DISABLED_DESC");
        } else {
            evolveInfoSecondaryLabel.gameObject.SafeSetActive(false);
        }
    }

    void SetTalismans() {
        PlayerTalismanViewModel model = this.model as PlayerTalismanViewModel;
        if(model != null) {
            talismanViews[0].Configure(model);
            talismanViews[1].Configure(new TalismanViewModel(model.EvolutionProgression, 1));
        }
    }

    void SetCharacterIngredients() {
        int dataIndex = 0;

        PlayerCharacterViewModel model = this.model as PlayerCharacterViewModel;
        // With no evolution, the slots, plus icons, price and button keep whatever state a
        // previous configuration left.
        if(!model.HasEvolution) {
            return;
        }
        hasIngredients = true;

        // Zero-quantity entries are skipped, so dataIndex packs the shown ingredients into the
        // leading slots. For example, {A:2, B:0, C:1} puts A in slot 0 and C in slot 1, and hides
        // slot 2.
        foreach(var data in model.EvolutionRecipe.Ingredients) {
            //sometimes a recipe can require 0 of an ingredient
            if(data.Value == 0) {
                continue;
            }

            //an index is required, there are max of 3 slots. if a recipe is less than 3 then the extra items must be hidden
            echoesViews[dataIndex].transform.parent.gameObject.SetActive(true);
            EchoViewModel echoModel = new EchoViewModel(data.Key as SimEchoDefinition);
            echoesViews[dataIndex].Configure(echoModel);

            //check if we have enough of the ingredient, they are too poor if we dont
            long amountRequired = data.Value;
            // Stock is looked up by definition id, and the label turns red or green via
            // GetStringFormat.
            long amountHave = InventoryTools.AvailableStock(data.Key.id);
            if (amountRequired > amountHave)
            {
                hasIngredients = false;
            }

            ingredientLabel[dataIndex].text = this.GetStringFormat(amountHave, amountRequired);
            ingredientNameLabel[dataIndex].text = echoModel.Name;

            dataIndex++;
        }

        //make sure every unused echoView is hidden
        for(int i = dataIndex; i < echoesViews.Length; ++i) {
            echoesViews[i].transform.parent.gameObject.SetActive(false);
        }


		// Count includes zero-quantity entries, so the {A:2, B:0, C:1} recipe passes 3 here.
		SetPlusIcons(model.EvolutionRecipe.Ingredients.Count);

        ingredientGrid.enabled = true;
        recipeValue = model.EvolutionPrice;

        ConfigureButtons();
        StartCoroutine(RefreshIngredientGrid());
    }

	/// <summary>
	/// Both icons are hidden first so a previous recipe's icon does not linger. A count of 2 shows
	/// only the first icon, 3 shows only the second, and any other count shows none.
	/// </summary>
	private void SetPlusIcons(int ingredientCount) {
		plusIcons[0].gameObject.SetActive(false);
		plusIcons[1].gameObject.SetActive(false);

		if (ingredientCount == 2)
		plusIcons[0].gameObject.SetActive(true);

		if (ingredientCount == 3)
		plusIcons[1].gameObject.SetActive(true);
	}

    void SetTalismanIngredients() {
        int dataIndex = 0;

        // Unlike the character path there is no early return, so the recipe is always read.
        hasIngredients = true;
        PlayerTalismanViewModel model = this.model as PlayerTalismanViewModel;
        foreach(var data in model.EvolutionRecipe.Ingredients) {
            //sometimes a recipe can require 0 of an ingredient
            if(data.Value == 0) {
                continue;
            }

            //an index is required, there are max of 3 slots. if a recipe is less than 3 then the extra items must be hidden
            runeViews[dataIndex].transform.parent.gameObject.SetActive(true);
            RuneViewModel runeModel = new RuneViewModel(data.Key as SimRuneDefinition);
            runeViews[dataIndex].Configure(runeModel);

            //check if we have enough of the ingredient, they are too poor if we dont
            long amountRequired = data.Value;
            long amountHave = InventoryTools.AvailableStock(data.Key.id);
            if (amountRequired > amountHave)
            {
                hasIngredients = false;
            }
			// Called once per shown ingredient with the same full count, so the result matches a
			// single call.
			SetPlusIcons(model.EvolutionRecipe.Ingredients.Count);

            ingredientLabel[dataIndex].text = this.GetStringFormat(amountHave, amountRequired);
            ingredientNameLabel[dataIndex].text = runeModel.Name;

            dataIndex++;
        }

        //make sure every unused runeView is hidden
        for(int i = dataIndex; i < runeViews.Length; ++i) {
            runeViews[i].transform.parent.gameObject.SetActive(false);
        }

        // Re-enabling the grid and restarting the refresh lets the layout account for the slots
        // toggled above.
        ingredientGrid.enabled = true;
        recipeValue = model.EvolutionPrice;

        ConfigureButtons();
        StartCoroutine(RefreshIngredientGrid());
    }

    void SetTalismanInfoLabel(PlayerTalismanViewModel talismanModel) {
        if(talismanModel.HasEvolution) {//MAX LEVEL
            evolveInfoPrimaryLabel.gameObject.SafeSetActive(false);
        } else {
            evolveInfoPrimaryLabel.gameObject.SafeSetActive(true);
            evolveInfoPrimaryLabel.text = LocManager.Instance.GetLocString("UI_RAGNAROK_FLASCH_REQUIREMENT_DESC");
        }

        if (!talismanModel.IsMaxLevel) {
            evolveInfoSecondaryLabel.gameObject.SafeSetActive(true);
            evolveInfoSecondaryLabel.text = LocManager.Instance.GetLocString("UI_RAGNAROK_FLASCH_DISABLED_DESC");
        } else {
            evolveInfoSecondaryLabel.gameObject.SafeSetActive(false);
        }
    }

	/// <summary>
	/// The button and its electric VFX are enabled together, and only when the price is nonzero,
	/// every ingredient is in stock and the model reports CanEvolve. Currency is not checked here
	/// but on click.
	/// </summary>
	void ConfigureButtons() {
		priceLabel.text = recipeValue.ToString();

		bool canEvolve = model.CanEvolve();

		//they dont have enough so disable
		if(recipeValue == 0 || !hasIngredients || !canEvolve) {
			evolveButton.isEnabled = false;
			buttonElectricVFX.SetActive(false);
		} else {//they have enough so display and or enable
			evolveButton.isEnabled = true;
			buttonElectricVFX.SetActive(true);
		}
	}

    /// <summary>
    /// Waits until the end of the frame, then toggles the grid object off and on so it lays out the
    /// slots whose activation changed this frame.
    /// </summary>
    IEnumerator RefreshIngredientGrid() {
        //sigh, unity wont actually refresh the grid so we have to do it ourselves and give it some delay
        //even with a delay the grid doesnt actually update straight away
        yield return new WaitForEndOfFrame();

        //bitswanglin'
        ingredientGrid.gameObject.SafeSetActive(false);
        ingredientGrid.gameObject.SafeSetActive(true);
    }

    /// <summary>
    /// Picks the satisfied format when stock covers the requirement: 5 of 3 is satisfied, 2 of 3 is
    /// not. Both formats receive the available amount first, then the required amount.
    /// </summary>
    private string GetStringFormat(long available, long required)
    {
        if (available >= required)
        {
            return string.Format(UIConstants.COST_TEXT_SATISFIED, available, required);            
        }

        return string.Format(UIConstants.COST_TEXT_UNSATISFIED, available, required);            
    }

    [RagTagButton("Evolve_Btn")]
    public void OnEvolveClick() {
		// The click callback fires before the funds check, whether or not the evolve goes ahead.
		if (OnEvolutionClick != null)
		{
			OnEvolutionClick();
		}
		ItemInstanceDTO instance = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(3002);
		// With no instance the shortfall is the full price. For example, price 50 and no instance
		// gives -50, so the popup asks for 50. A quantity of 80 gives 30, so the evolve proceeds.
		int remainder = -recipeValue;

		if (instance != null)
		remainder = instance.quantity - recipeValue;

		if (remainder >= 0)
		{
			// The button is disabled before evolving so repeated clicks cannot start a second
			// evolve.
			evolveButton.isEnabled = false;
			buttonElectricVFX.SetActive(false);
			EvolveItem();
		}
		else
		{
			// The no option has no action. The yes option opens the store with its catalogs
			// starting at index 0.
			ScreenManager.Instance.PushScreen<GenericPopupTwo>().FillTemp(LocManager.Instance.GetLocString("UI_GENERAL_NOTENOUGH_CURRENCY_TITLE"), 
				LocManager.Instance.GetSubstitutedLocString("UI_NOTENOUGH_CURRENCY_DESC", new string[]{Glyphs.TC_TOWER_MEDAL}, new object[]{Mathf.Abs(remainder)}, true), LocManager.Instance.GetLocString("UI_DIALOG_NO"), 
				null, LocManager.Instance.GetLocString("UI_DIALOG_YES"), () =>  
				{
					ScreenManager.Instance.PushScreen<RealMoneyStoreScreen2>().Setup(StoreHelper.GetStoreCatalogs(), 0);
				}, -1);
		}
    }

    /// <summary>
    /// The VFX and callbacks run only when the model reports success. On failure nothing else
    /// happens, and the button stays disabled from the click.
    /// </summary>
    public void EvolveItem() {
        bool evolveSuccess = model.ModelEvolve();

        if(evolveSuccess){
            StartCoroutine(EvolveCoroutine());
        }
    }

    IEnumerator EvolveCoroutine() {
        // Evolving stays true for the whole VFX wait, so outside code can tell an evolve is in
        // progress.
        Evolving = true;
        vfxTrigger.SetActive(true);
		if (evolveType == EvolveType.CHARACTER)
		{
            // Input is blocked only for characters, and it is re-enabled after the success
            // callback and before the screen change.
            ScreenManager.Instance.DisableInput();
		}
        yield return new WaitForSeconds(vfxLength);
        vfxTrigger.SetActive(false);

        OnEvolutionSuccess();
		if (evolveType == EvolveType.CHARACTER)
		{
			BlackcombScreenManager.ForceEnableInput();
			CharacterPresentation();
		}
        // Notifications are saved on both the character and talisman paths.
        Singleton<NotificationService>.Instance.SaveNotifications();
        Evolving = false;
    }

    public void CharacterPresentation() {
		// The evolve screen is popped before the presentation is pushed, with the evolved model
		// cast to CharacterViewModel.
		ScreenManager.Instance.PopScreen();
		ScreenManager.Instance.PushScreen<CharacterPresentationScreen>().InitializeScreen(model as CharacterViewModel, CharacterPresentationScreen.Type.EVOLUTION, false);
    }

    private void AddToolTip() {
        // Removing first keeps at most one tooltip instance under this object. The new one stays
        // inactive until configured.
        RemoveToolTip();

        toolTipGO = NGUITools.AddChild(gameObject, toolTipPrefab);
        toolTipGO.SetActive(false);
        toolTip = toolTipGO.GetComponent<MaterialToolTip>();
    }

    private void RemoveToolTip() {
        // Both references must be set. The tooltip is closed before its object is destroyed.
        if(toolTipGO != null && toolTip != null) {
            toolTip.Close();
            NGUITools.Destroy(toolTipGO);
        }
    }
}

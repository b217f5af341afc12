/*
 * Powers up either a player character with echoes or a talisman with runes. Each InitializeScreen
 * overload picks the material list, the selectability rule and the success action for its model
 * type. AddListeners links the widgets: feeder value changes go to the materials list, list
 * changes go to the power-up panel, and the panel's start and success callbacks come back to this
 * screen. Selecting a list element resets the feeder, refreshes the info labels and caps the
 * feeder with a deterministic XP calculation against the panel's projected XP. After a character
 * succeeds, a skill cutscene may run before the screen re-initializes; after a talisman succeeds,
 * it re-initializes at once and calls back its caller.
 */
using UnityEngine;
using TalviNia;
using TalviNia.Tags;
using Lornetro;
using Lornetro.UpgradableModel;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using blackcomb.common.versioning;
using blackcomb.common.services.inventory;
using Lornetro.Events;
using System;
using blackcomb.common.random;
using online.common.services.itemtx;

public class PowerUpScreen : BlackcombScreen, ISellScreen
{
    [RagTag("PowerupPanelWidget")]
    private PowerUpPanelWidget powerUpPanelWidget;
    [RagTag("ScrollView")]
    private MaterialsScrollableList scrollableList;
    [RagTag("ScrollableMenuWidget")]
    private ScrollableListMenuWidget scrollMenuWidget;
    [RagTag("FeederCounterWidget")]
    private ScrollableFeederCounterWidget feederWidget;
    [RagTag("Title_Label")]
    private UILabel titleLabel;
    [RagTag("CutSceneManager")]
    private CutSceneManager csManager;
    [RagTag("LevelInfoLabel")]
    private UILabel levelInfoLabel;
    [RagTag("SkillsInfoLabel")]
    private UILabel skillInfoLabel;
    [RagTag("InfoLabelsTable")]
    private UITable table;
    [RagTag("AbilityShardInfoPanel")]
    private GameObject abilityShardInfoPanel;

    /// <summary>
    /// Assigned by each InitializeScreen overload and invoked by OnPowerUpItem once the panel
    /// reports a successful power-up.
    /// </summary>
    private System.Action PowerUpAction;
    /// <summary>
    /// Chosen per model type; InitList hands it to the list, so it must be assigned before InitList
    /// runs.
    /// </summary>
    private System.Func<PlayerMaterialViewModel, bool> selectableEvaluator;
    /// <summary>
    /// Replaced on every initialization by GetEchoes or GetRunes; the list is configured from it
    /// through MaterialDtos.
    /// </summary>
    private List<ItemInstanceDTO> materialsDtos;
    /// <summary>
    /// The character or talisman being powered up; many methods cast it with "as" to one concrete
    /// type, so it must be of the type that method expects.
    /// </summary>
    private ItemViewModel model;
    /// <summary>
    /// Rebuilt from scratch by each FormatAbilityDeltas call and read right after it to decide
    /// whether a skill cutscene is shown.
    /// </summary>
    private Dictionary<AbilityViewModel, int> abilityChanges;
    /// <summary>
    /// True only after AddListeners has attached its handlers, so OnDisable detaches only handlers
    /// that were actually attached.
    /// </summary>
    private bool listenersEnabled;

    private int abilitiesToBeLeveledUp;

    public List<ItemInstanceDTO> MaterialDtos
    {
        get
        {
            return materialsDtos;
        }
    }

    void Start()
    {
        // The shard panel starts hidden and is only shown by AddHelpPanel when an ability echo is
        // selected.
        abilityShardInfoPanel.SetActive(false);
    }

    /// <summary>
    /// Order matters: GetEchoes fills materialsDtos and selectableEvaluator is set before InitList
    /// reads both. The feeder is activated here, but SetCharacterInfoLabels may hide it again when
    /// the character is maxed.
    /// </summary>
    public void InitializeScreen(PlayerCharacterViewModel characterModel)
    {
        // Echo sorting priority is keyed to this character's affinity before the list is built.
        SortingManager.Instance.SetPriority(UIConstants.AssetItemType.ECHO, characterModel.Affinity);
        SetTitle("PowerUp_Screen_Title_Text");
        GetEchoes();
        model = characterModel;
        selectableEvaluator = IsCharacterSelectable;
        feederWidget.gameObject.SetActive(true);
        feederWidget.EnableFeeder(false);
        feederWidget.ClearItem();
        PowerUpAction = OnCharacterPowerupSuccess;
        powerUpPanelWidget.Configure(characterModel);

        InitList(MaterialsScrollableList.ListType.ECHO);
        SetCharacterInfoLabels(characterModel);

        OnInitialized();
    }

    private void SetCharacterInfoLabels(PlayerCharacterViewModel characterModel)
    {
        // The feeder stays visible only when neither maxed branch runs. For example, a max-level
        // character whose abilities aren't maxed shows the level label and still loses the feeder.
        bool reset = true;
        if (characterModel.IsMaxLevel)
        {
            levelInfoLabel.gameObject.SafeSetActive(true);
            levelInfoLabel.text = LocManager.Instance.GetLocString("PowerUpScreen_LevelInfo_CharMaxed_Text");
            reset = false;
        }
        else
        {
            levelInfoLabel.gameObject.SafeSetActive(false);
        }
        if (characterModel.AbilitiesMaxed)
        {
            skillInfoLabel.gameObject.SafeSetActive(true);
            skillInfoLabel.text = LocManager.Instance.GetLocString("PowerUpScreen_Skill_Info_Maxed_Text");
            reset = false;
        }
        else
        {
            skillInfoLabel.gameObject.SafeSetActive(false);
        }
        // disable the feeder since this screen will no longer be usable, so no need for the wasted space
        feederWidget.gameObject.SetActive(reset);
        // Asks the UITable to lay the labels out again, since their visibility may have just
        // changed.
        table.repositionNow = true;
    }

    /// <summary>
    /// Waits one frame before re-initializing; OnPowerUpComplete runs this after a power-up.
    /// </summary>
    public IEnumerator InitializeScreenCoroutine(PlayerCharacterViewModel characterModel)
    {
        yield return null;
        InitializeScreen(characterModel);
    }

    /// <summary>
    /// Used as PowerUpAction for characters, so model must be a PlayerCharacterViewModel here.
    /// </summary>
    private void OnCharacterPowerupSuccess()
    {
        PlayerCharacterViewModel charModel = model as PlayerCharacterViewModel;
        FormatAbilityDeltas(charModel, charModel.AbilityChanges);
        // if there are ability changes, we display the cutscene, otherwise we won't worry about it
        if (abilityChanges.Count > 0)
        {
            // The cutscene runs OnPowerUpComplete after it ends, so the screen re-initializes only
            // after the skill animation. Without ability changes, the re-initialization starts at
            // once.
            CutScene cutscene = CutSceneFactory.SkillLevelUp(abilityChanges, csManager.transform);
            cutscene.AddAfterEndCoroutines(OnPowerUpComplete());
            csManager.EnqueueCutSceneElement(cutscene);
        }
        else
        {
            StartCoroutine(OnPowerUpComplete());
        }
        Singleton<EventBus>.Instance.Send<CharacterEvent>(new CharacterPoweredUpEvent(charModel.ItemDTO));
        // Mark the our character as updated so that when we go back to the Inventory screen
        // that screen knows to go to the level up sequences
        ServiceLocator.Get<InventoryScreen>().CharacterWasUpdated = true;
    }

    /// <summary>
    /// Level-up sequences are processed first, then the screen is rebuilt from the updated model.
    /// </summary>
    private IEnumerator OnPowerUpComplete()
    {
        InventoryScreen inv = ServiceLocator.Get<InventoryScreen>();
        if (inv != null)
        {
            // Process the levelSequence BEFORE we init the screen, since it adds elements to the cutscene queue
            inv.ProcessLevelUpSequences();
        }
        // Have to call the screen initialization routine after we've started our CutScene, since it relies on values we
        // update upon ability success
        yield return StartCoroutine(InitializeScreenCoroutine(model as PlayerCharacterViewModel));
    }

    /// <summary>
    /// Rejects non-ability echoes for a max-level character and ability echoes once abilities are
    /// maxed. When both limits are reached, every echo is unselectable.
    /// </summary>
    private bool IsCharacterSelectable(ItemViewModel itemModel)
    {
        EchoViewModel echoModel = new EchoViewModel(itemModel.ItemDefId);
        PlayerCharacterViewModel charModel = model as PlayerCharacterViewModel;
        if (charModel.IsMaxLevel && !echoModel.IsAbilityEcho)
        {
            return false;
        }
        if (charModel.AbilitiesMaxed && echoModel.IsAbilityEcho)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Keys come from the deltas, but each stored value is the model's current level for that
    /// ability, not the delta amount.
    /// </summary>
    public void FormatAbilityDeltas(PlayerCharacterViewModel model, Dictionary<SimAbilityIndex, int> abilityDeltas)
    {
        abilityChanges = new Dictionary<AbilityViewModel, int>();
        foreach (var pair in abilityDeltas)
        {
            AbilityViewModel ability =
                new AbilityViewModel(model.SimAbilityForIndex(pair.Key), null);
            abilityChanges.Add(ability, model.GetAbilityLevel(pair.Key));
        }
    }

    /// <summary>
    /// The success action re-runs this overload with the same talisman and callback, then invokes
    /// cb, so cb must be non-null by the time a power-up succeeds.
    /// </summary>
    public void InitializeScreen(PlayerTalismanViewModel talismanModel, System.Action cb)
    {
        SortingManager.Instance.SetPriority(UIConstants.AssetItemType.TALISMAN, talismanModel.Affinity);
        SetTitle("PowerUp_Screen_Title_Text");
        GetRunes();
        model = talismanModel;
        selectableEvaluator = IsRuneSelectable;
        feederWidget.ClearItem();
        // Unlike the character path, nothing waits for a cutscene here; labels are refreshed again
        // after the event is sent.
        PowerUpAction = () =>
        {
            InitializeScreen(talismanModel, cb);
            cb.Invoke();
            Singleton<EventBus>.Instance.Send<TalismanEvent>(new TalismanPoweredUpEvent(talismanModel.ItemDTO));
            this.SetTalismanInfoLabels(talismanModel);
        };

        SetTalismanInfoLabels(talismanModel);

        powerUpPanelWidget.Configure(talismanModel);

        InitList(MaterialsScrollableList.ListType.RUNE);

        OnInitialized();
    }

    private void SetTalismanInfoLabels(PlayerTalismanViewModel talismanModel)
    {
        // For talismans, only the level limit matters. The skill label is always hidden, and the
        // feeder hides only at max level.
        bool reset = true;
        if (talismanModel.IsMaxLevel)
        {
            levelInfoLabel.gameObject.SafeSetActive(true);
            levelInfoLabel.text = LocManager.Instance.GetLocString("PowerUpScreen_LevelInfo_RuneMaxed_Text");
            reset = false;
        }
        else
        {
            levelInfoLabel.gameObject.SafeSetActive(false);
        }
        skillInfoLabel.gameObject.SafeSetActive(false);

        // disable the feeder since this screen will no longer be usable, so no need for the wasted space
        feederWidget.gameObject.SetActive(reset);
        table.repositionNow = true;
    }

    /// <summary>
    /// Every rune can be chosen; a maxed talisman is handled by hiding the feeder instead.
    /// </summary>
    private bool IsRuneSelectable(ItemViewModel model)
    {
        return true;
    }

    private void GetEchoes()
    {
        materialsDtos = InventoryTools.GetAllEchoes();
    }

    private void GetRunes()
    {
        materialsDtos = InventoryTools.GetAllRunes();
    }

    private bool isItemAtMaxLevel()
    {
        if (model is IUpgradableModel)
        {
            IUpgradableModel upgradableModel = (IUpgradableModel)model;
            // Asking for upgrade data at zero added XP reflects the item's current level.
            UpgradeData data = upgradableModel.GetUpgradeDataForXp(0);
            return data.isMaxLevel;
        }
        return false;
    }

    /// <summary>
    /// Called when the panel starts a power-up; the feeder is locked so the quantity can't change
    /// mid-upgrade.
    /// </summary>
    private void OnPowerUpItemStart()
    {
        BlackcombTutorialManager tutManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
        tutManager.SendTutorialEvent("PowerupAction", string.Empty);

        feederWidget.EnableFeeder(false);
    }

    private void OnPowerUpItem()
    {
        // The feeder is unlocked and emptied before PowerUpAction re-initializes the screen for
        // the next power-up.
        feederWidget.EnableFeeder(true);
        feederWidget.ClearItem();
        // hide the ability shard panel
        abilityShardInfoPanel.SetActive(false);

        PowerUpAction();
    }

    public override void OnPush()
    {
        // While pushed, other code can find this screen through the service locator; OnPop
        // unregisters it.
        BlackcombServiceLocator.Register<PowerUpScreen>(this);
        base.OnPush();
    }

    public override void OnPop()
    {
        feederWidget.Reset();
        // Any upgrade still animating is finished before the screen leaves, as a background click
        // would do.
        powerUpPanelWidget.CompletePowerUp();

        // The notification tag cleared depends on whether echoes or runes were being used.
        if (model is PlayerCharacterViewModel)
        {
            NotificationService.Instance.MarkAllItemsFromTagAsNotNew(NotificationService.Notifications.Gameplay.Categories.Inventory.Echos.UPGRADE);
        }
        if (model is PlayerTalismanViewModel)
        {
            NotificationService.Instance.MarkAllItemsFromTagAsNotNew(NotificationService.Notifications.Gameplay.Categories.Inventory.Runes.UPGRADE);
        }
        BlackcombServiceLocator.Unregister<PowerUpScreen>();
        // Pending cutscene processing is finished before the base pop.
        csManager.FinishProcessing(true);
        base.OnPop();
    }

    public void OnSellButton()
    {
        // Any model that isn't a character is treated as a talisman; both paths push the same
        // SellItemsScreen.
        PlayerCharacterViewModel charModel = model as PlayerCharacterViewModel;
        if (charModel != null)
        {
            OnSellEchos();
        }
        else
        {
            OnSellRunes();
        }
    }

    public void OnSellEchos()
    {
        ScreenManager.Instance.PushScreen<SellItemsScreen>();
    }

    public void OnSellRunes()
    {
        ScreenManager.Instance.PushScreen<SellItemsScreen>();
    }

    public override void OnReturn(UIScreen fromScreen)
    {
        base.OnReturn(fromScreen);
        // When returning from the real-money store, a GenericPopupTwo is popped.
        if (fromScreen.GetType() == typeof(RealMoneyStoreScreen2))
        {
            ScreenManager.Instance.PopScreen<GenericPopupTwo>();
        }
    }

    public void SetTitle(string locKey)
    {
        titleLabel.text = LocManager.Instance.GetLocString(locKey);
    }

    private void InitList(MaterialsScrollableList.ListType type)
    {
        // The previous list is disposed before it is reconfigured with the current materials and
        // evaluator.
        scrollableList.DisposeList(true);
        scrollableList.Configure(MaterialDtos, type,
            selectableEvaluator);
    }

    private void OnEnable()
    {
        // Handlers are attached by a coroutine because the widget references may still be null
        // when the screen is enabled.
        StartCoroutine(AddListeners());
        if (scrollableList != null)
        {
            scrollableList.gameObject.SetActive(true);
        }
    }

    private void OnDisable()
    {
        StopCoroutine(AddListeners());
        // These removals mirror the six additions in AddListeners.
        if (listenersEnabled)
        {
            listenersEnabled = false;

            powerUpPanelWidget.OnLevelChanged -= this.OnLevelChanged;
            powerUpPanelWidget.OnResetPress -= this.OnReset;
            feederWidget.OnValueChanged -= scrollableList.OnFeederValueChanged;
            scrollableList.OnMaterialsChanged -= powerUpPanelWidget.OnMaterialsChanged;
            powerUpPanelWidget.OnPowerUpSuccess -= OnPowerUpItem;
            powerUpPanelWidget.OnPowerUpStart -= OnPowerUpItemStart;
        }
    }

    private IEnumerator AddListeners()
    {
        // Polls once per frame until all three widgets exist, then attaches all handlers at once.
        while (feederWidget == null || powerUpPanelWidget == null || scrollableList == null)
        {
            yield return null;
        }
        listenersEnabled = true;
        powerUpPanelWidget.OnLevelChanged += this.OnLevelChanged;
        powerUpPanelWidget.OnResetPress += OnReset;
        powerUpPanelWidget.OnPowerUpSuccess += OnPowerUpItem;
        powerUpPanelWidget.OnPowerUpStart += OnPowerUpItemStart;
        feederWidget.OnValueChanged += scrollableList.OnFeederValueChanged;
        scrollableList.OnMaterialsChanged += powerUpPanelWidget.OnMaterialsChanged;
    }

    private void OnLevelChanged(bool maxLevelReached)
    {
        if (maxLevelReached)
        {
            BlackcombTutorialManager tutManager =
                BlackcombServiceLocator.Get<BlackcombTutorialManager>();
            tutManager.SendTutorialEvent("ModelMax", string.Empty);
        }
    }

    private void OnReset()
    {
        feederWidget.Reset();
        abilityShardInfoPanel.SetActive(false);
        scrollableList.ClearActiveMaterials();
    }

    /// <summary>
    /// Ignored while the panel is upgrading. Otherwise the feeder is reset, the icon and labels are
    /// prepared, and the feeder is configured with a capped quantity.
    /// </summary>
    public void OnItemSelected(MaterialListElement.MaterialListElementModel listModel)
    {
        if (!powerUpPanelWidget.IsUpgrading)
        {
            // we have to reset everything and push it on for this to work
            OnReset();

            UIBasicSprite icon;
            PlayerMaterialViewModel materialModel = listModel.materialModel;
            // Rune icons are tinted by the rune's affinity colour; echo icons keep their colour
            // but may show the ability shard panel.
            if (listModel.materialModel.Type == SimDataTypes.Runes)
            {
                icon = Singleton<BlackLoadingAirLocks>.Instance.GetSpriteGameObject(materialModel.Icon, materialModel.TexturePath).GetComponent<UIBasicSprite>();

                RuneViewModel runeModel = new RuneViewModel(materialModel.ItemDefId);
                icon.color = UIConstants.colorPerAffinity[runeModel.SimDefinition.Affinity];
            }
            else
            {
                icon = Singleton<BlackLoadingAirLocks>.Instance.GetSpriteGameObject(materialModel.Icon, materialModel.TexturePath).GetComponent<UIBasicSprite>();
                AddHelpPanel(listModel);
            }
            UpdateInfoLabels(listModel);

            icon.width = 76;
            icon.height = 76;

            // manually set a quantity in the feeder
            var blackcombDataProvider = (BlackcombOnlineManager.Instance.DataVersionProvider);
            // The cap is the number of units of this material needed to reach max level from the
            // panel's projected XP.
            long maxQuantity = CalculateMaxQTY(materialModel, blackcombDataProvider);
            long quantity;
            // When amount equals afterUpdateAmount, no units of this material are pending, so the
            // feeder may hold up to min(cap, amount). Otherwise the pending units are added back
            // to the cap. For example, amount 10, afterUpdateAmount 7 and cap 5 give min(10, 5 +
            // 10 - 7) = 8.
            if (listModel.amount == listModel.afterUpdateAmount)
            {
                quantity = Mathf.Min((int)maxQuantity, (int)listModel.amount);
            }
            else
            {
                quantity = Mathf.Min((int)listModel.amount, (int)(maxQuantity + listModel.amount - listModel.afterUpdateAmount));
            }
            long pendingAmount = listModel.amount - listModel.afterUpdateAmount;
            // The feeder starts at the pending count if there is one; otherwise at 1, or 0 when
            // quantity is 0. In the example above, the start value is 3.
            long startValue = pendingAmount > 0 ? pendingAmount : (long)Mathf.Min(1f, (float)quantity);

            feederWidget.Configure(materialModel.Name, quantity, 0, startValue, icon);
        }
    }

    private void UpdateInfoLabels(MaterialListElement.MaterialListElementModel listModel)
    {
        // Only the label for the selected material's kind is touched; the other label keeps its
        // state. The feeder is hidden when the selected material can raise nothing further.
        bool enableScreen = true;
        // check if the material you selected is a Rune
        if (listModel.materialModel.Type == SimDataTypes.Runes)
        {
            // Handle Talisman info labels
            if ((model as PlayerTalismanViewModel).IsMaxLevel)
            {
                levelInfoLabel.gameObject.SafeSetActive(true);
                levelInfoLabel.text = LocManager.Instance.GetLocString("PowerUpScreen_LevelInfo_RuneMaxed_Text");
                enableScreen = false;
            }
            else
            {
                levelInfoLabel.gameObject.SafeSetActive(false);
            }
        }
        else
        {
            // handle character info labels
            EchoViewModel echoModel = new EchoViewModel(listModel.materialModel.ItemDefId);

            if (echoModel.IsAbilityEcho)
            {
                if ((model as PlayerCharacterViewModel).AbilitiesMaxed)
                {
                    skillInfoLabel.gameObject.SafeSetActive(true);
                    skillInfoLabel.text = LocManager.Instance.GetLocString("PowerUpScreen_Skill_Info_Maxed_Text");
                    enableScreen = false;
                }
                else
                {
                    skillInfoLabel.gameObject.SafeSetActive(false);
                }
            }
            else
            {
                if ((model as PlayerCharacterViewModel).IsMaxLevel)
                {
                    levelInfoLabel.gameObject.SafeSetActive(true);
                    levelInfoLabel.text = LocManager.Instance.GetLocString("PowerUpScreen_LevelInfo_CharMaxed_Text");
                    enableScreen = false;
                }
                else
                {
                    levelInfoLabel.gameObject.SafeSetActive(false);
                }
            }
        }
        feederWidget.gameObject.SetActive(enableScreen);
    }

    private void AddHelpPanel(MaterialListElement.MaterialListElementModel listModel)
    {
        // The shard help panel is shown only for ability echoes and hidden for every other echo.
        EchoViewModel echoModel = new EchoViewModel(listModel.materialModel.ItemDefId);
        // if it's an ability shard, make the panel active
        if (echoModel.IsAbilityEcho)
        {
            abilityShardInfoPanel.SetActive(true);
        }
        else
        {
            abilityShardInfoPanel.SetActive(false);
        }

    }


    /// <summary>
    /// Works out the XP that one unit of the material gives, then how many units fill the remaining
    /// XP.
    /// </summary>
    private int CalculateMaxQTY(PlayerMaterialViewModel itemViewModel, IDataVersionProvider dataVersionProvider)
    {
        // A single reference with quantity 1 gives the per-unit gold, XP and proficiency.
        ItemTxCommandPowerUp.ItemReference[] Materials = new ItemTxCommandPowerUp.ItemReference[1];
        Materials[0] = new ItemTxCommandPowerUp.ItemReference()
        {
            ReferenceID = itemViewModel.ItemDefId,
            Quantity = 1
        };

        long gold;
        long xp;
        long proficiency;
        SimItemAffinityTypes characterAffinity = SimItemAffinityTypes.None;
        // A talisman uses its own affinity; otherwise model is cast to CharacterViewModel for its
        // affinity.
        if (model is TalismanViewModel)
        {
            characterAffinity = (model as TalismanViewModel).Affinity;
        }
        else if (itemViewModel != null)
        {
            characterAffinity = (model as CharacterViewModel).Affinity;
        }
        int rollSequence = BlackcombInventoryLootHelpers.GetRollSequenceFromItemDTO(InventoryTools.GetItemInstanceById(itemViewModel.ItemInstanceId));
        // The random provider is seeded with the instance id and its roll sequence, so repeated
        // calls for one item give the same XP.
        HashExRandomProvider deterministicRandomNumberGenerator = new HashExRandomProvider(itemViewModel.ItemInstanceId, rollSequence);
        BlackcombInventoryLootHelpers.CalculatePowerUpGoldCostAndXPGain(Materials, GameLoader.DataManager, deterministicRandomNumberGenerator,
                                                                        out gold, out xp, out proficiency,
                                                                        characterAffinity, dataVersionProvider);

        // Add a quick failsafe in case we come up with an XP value of 0. If that happens, set the material we can put on to unlimited
        if (xp == 0)
        {
            // Set the unlimited value based on what type of item model was passed in
            PlayerCharacterViewModel charModel = model as PlayerCharacterViewModel;
            // When one unit gives no XP, a character is capped by its remaining ability levels and
            // a talisman gets int.MaxValue.
            if (charModel != null)
            {
                return charModel.AbilityLevelsRemaining;
            }
            // if not a character, it is a talisman, so we can just send an unlimited value
            return (int.MaxValue);
        }
        else
        {
            // Rounds up so the last unit can reach max level. For example, MaxLevelXp 1000,
            // ProjectedXP 400 and xp 250 give 600 / 250 = 2.4, rounded up to 3.
            return Mathf.CeilToInt((float)(powerUpPanelWidget.MaxLevelXp - powerUpPanelWidget.ProjectedXP) / xp);
        }
    }

    #region Tags and event based methods

    [RagTagButton("Background_Sprite")]
    public void OnBackgroundClick()
    {
        // A background tap skips the running upgrade animation; it does nothing when no upgrade is
        // in progress.
        if (powerUpPanelWidget.IsUpgrading)
        {
            powerUpPanelWidget.CompletePowerUp();
        }
    }

    #endregion
}

/*
 * Shows a popup that lists loot rewards and lets the player inspect each one by pressing and
 * holding it. The input can be evaluated loot tables, tagged loot, item view models or an item
 * transaction response. Each public InitializeScreen overload sets the owner and title and passes
 * its input to a ConfigureRewards overload. That overload sets the count label and has
 * rewardsArrayGen build one RewardListElement per entry through a CreateViewGameObject callback;
 * InitializeScreenShared then resets scrolling and may begin inventory management. Press and drag
 * callbacks from the elements update pressedElement and pressTime, which LateUpdate polls to open
 * the talisman info panel or a small tooltip.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using TalviNia.Tags;
using TalviNia;

using PathologicalGames;


using blackcomb.common;
using blackcomb.common.services.loot;
using blackcomb.common.services.inventory;

using online.common.services.itemtx;
using online.client.bootstrap;

public partial class LootResultScreenPopup : BlackcombScreen, IPopUpManager
{
    [RagTag("Scroll View")]
    UIScrollView scrollView;

    [RagTag("RewardsGrid")]
    UIGrid rewardsGrid;

    /// <summary>
    /// Shares the RewardsGrid tag with rewardsGrid: the grid lays out and repositions the elements,
    /// while this generator creates them.
    /// </summary>
    [RagTag("RewardsGrid")]
    UIArray rewardsArrayGen;

    [RagTag("Single_Result_Label")]
    UILabel resultLabel;

    [RagTag("Title_Label")]
    UILabel titleLabel;

    [RagTag("Content")]
    Transform content;

    [SerializeField]
    Transform smallToolTipPrefab;

    [SerializeField]
    TalismanInfoPanel infoPanel;

    [SerializeField]
    GameObject scrollBlocker;

    /// <summary>
    /// Both offsets are passed straight to Tooltip.Configure when the small tooltip is shown.
    /// </summary>
    [SerializeField]
    int tooltipOffsetX;

    [SerializeField]
    int tooltipOffsetY;

    /// <summary>
    /// The four debug fields below are read only by DebugInitialization and GetFakeLoot.
    /// </summary>
    [SerializeField]
    bool debugSingleReward;

    [SerializeField]
    int debugLootTableId = 821;

    [SerializeField]
    int debugLootPools = 5;

    [SerializeField]
    int debugSeed = 1;

    /// <summary>
    /// Every element configured by a CreateViewGameObject callback has its transform appended here.
    /// </summary>
    List<Transform> rewardList = new List<Transform>();

    /// <summary>
    /// Filled by AddOpenAction, which uses Dictionary.Add, so registering the same key twice throws
    /// ArgumentException.
    /// </summary>
    Dictionary<string, Action> openActions = new Dictionary<string, Action>();
    Action okAction;
    string screenOwner;
    Tooltip tooltip;
    /// <summary>
    /// Set when an element is pressed and cleared on release, drag or once the hold tooltip opens;
    /// LateUpdate measures the hold from pressTime.
    /// </summary>
    RewardListElement pressedElement;
    float pressTime;
    /// <summary>
    /// Guards BeginInventoryManagement and the OnSellConfirmed subscription so they happen once; it
    /// is cleared only after SellTalismans gets an OK response.
    /// </summary>
    bool managementStarted = false;
    public Action OnClose;
    string currentKey;

    static readonly DisplayedErrorCodes.DisplayedErrors _dErr = new DisplayedErrorCodes.DisplayedErrors("LootResultScreenPopup");

    void Start()
    {
        
    }

    /// <summary>
    /// Waits until GameLoader reports completion, then shows fake loot built from the debug fields
    /// in SPINNER mode, passing the current managementStarted value as the start flag.
    /// </summary>
    public IEnumerator DebugInitialization()
    {
        while(!GameLoader.isComplete)
            yield return null;

        int version = BlackcombOnlineManager.Instance.DataVersionProvider.GetVersionForData(AccountDataIndexer.INVENTORY);

        var fakeLoot = GetFakeLoot(debugSingleReward, version);

        InitializeScreen(fakeLoot, true, LootResultScreenModes.SPINNER, managementStarted);
    }

    /// <summary>
    /// Common tail of every InitializeScreen overload and must run after ConfigureRewards, since it
    /// reads the child count that ConfigureRewards just generated.
    /// </summary>
    void InitializeScreenShared(bool startInventoryManagement = false)
    {
        infoPanel.gameObject.SetActive(false);
        // Scrolling stays blocked until the centering callback below hides this blocker; with four
        // or fewer rewards nothing here hides it.
        scrollBlocker.SetActive(true);

        scrollView.ResetPosition();
        rewardsGrid.enabled = true;
        pressedElement = null;

        // Both conditions are needed so a second initialization while management is active neither
        // restarts it nor subscribes UpdateRewardList twice.
        if (!managementStarted && startInventoryManagement)
        {
            managementStarted = true;
            BlackcombOnlineManager.Instance.Client.InventoryClient.BeginInventoryManagement();
            infoPanel.OnSellConfirmed += UpdateRewardList;
        }

        // Only longer lists are centered, always on the third child (index 2); for example, six
        // rewards center on the third of them.
        if (rewardsGrid.transform.childCount > 4)
        {
            var centerOnChild = rewardsGrid.GetComponent<UICenterOnChild>();
            var child = rewardsGrid.transform.GetChild(2);

            // The callback detaches itself and disables centering so later drags are not pulled
            // back, then lifts the scroll blocker.
            centerOnChild.onFinished =  () =>
                                        {
                                            centerOnChild.enabled = false;
                                            centerOnChild.onFinished = null;
                                            scrollView.onDragFinished = null;
                                            scrollBlocker.SetActive(false);
                                        };

            // Centering is deferred to a coroutine because it must wait for the screen transition
            // to end.
            StartCoroutine(CenterOnChild(centerOnChild, child.transform));
        }
    }

    public void InitializeScreen(List<TaggedLootOutput> specialLoot, string screenOwner)
    {
        this.screenOwner = screenOwner;
        titleLabel.text = LocManager.Instance.GetLocString(_scuplodmersaws);
        
        ConfigureRewards(specialLoot);
        InitializeScreenShared();
    }
    
    /// <summary>
    /// Uses no currency or XP items, a null owner and no inventory management.
    /// </summary>
    public void InitializeScreen(List<LootTableEvaluatorOutput> lootOutput)
    {
        InitializeScreen(lootOutput, false, null);
    }

    public void InitializeScreen(List<LootTableEvaluatorOutput> lootOutput, bool displayCurrencyAndXP, string screenOwner, bool startInventoryManagement = false)
    {
        this.screenOwner = screenOwner;
        titleLabel.text = LocManager.Instance.GetLocString(_dolpertyDature);

        // The combined result of FormatLoot is what ConfigureRewards displays.
        LootTableEvaluatorOutput finalLoot = UILootHelpers.FormatLoot(lootOutput);

        // Appends the currency and XP pseudo-items to each entry of lootOutput itself.
        if (displayCurrencyAndXP)
        {
            //Add all currency and xp to the final output also
            for (int i = 0; i < lootOutput.Count; i++)
                AddCurrencyAndXPToLootItems(lootOutput[i]);
        }
        
        ConfigureRewards(finalLoot);

        InitializeScreenShared(startInventoryManagement);
    }

    public void InitializeScreen(LootTableEvaluatorOutput lootOutput, string screenOwner, Action onClose = null)
    {
        this.screenOwner = screenOwner;
        
        // A null onClose leaves any previously assigned OnClose in place.
        if (onClose != null)
            OnClose = onClose;

        titleLabel.text = LocManager.Instance.GetLocString(_amongoodDeken);            

        // This adds items to the caller's Items list, so calling it again on the same output adds
        // the currencies a second time.
        AddCurrencyAndXPToLootItems(lootOutput);

        ConfigureRewards(lootOutput);
        
        InitializeScreenShared();
    }

    /// <summary>
    /// Turns each of eight currency or XP fields with a positive Quantity into an Item of the
    /// matching SimLootType, carrying its quantity and reference id; zero or negative fields add
    /// nothing. For example, XP 50 and Gold 0 add one XP item only. APVPCoin and APVPTicket map to
    /// AsyncPVPCoin and AsyncPVPTicket.
    /// </summary>
    void AddCurrencyAndXPToLootItems(LootTableEvaluatorOutput lootOutput)
    {
        if(lootOutput.XP.Quantity > 0)
        {
            lootOutput.Items.Add(new LootTableEvaluatorOutput.Item
                                {
                                    Type = Lornetro.SimLootType.XP,
                                    DefaultQuantity = lootOutput.XP.Quantity,
                                    ReferenceID = lootOutput.XP.ReferenceID
                                }
            );
        }

        if (lootOutput.PlayerXP.Quantity > 0)
        {
            lootOutput.Items.Add(new LootTableEvaluatorOutput.Item
                                {
                                    Type = Lornetro.SimLootType.PlayerXP,
                                    DefaultQuantity = lootOutput.PlayerXP.Quantity,
                                    ReferenceID = lootOutput.PlayerXP.ReferenceID
                                }
            );
        }

        if(lootOutput.Gold.Quantity > 0)
        {
            lootOutput.Items.Add(new LootTableEvaluatorOutput.Item
                                {
                                    Type = Lornetro.SimLootType.Gold,
                                    DefaultQuantity = lootOutput.Gold.Quantity,
                                    ReferenceID = lootOutput.Gold.ReferenceID
                                }
            );
        }

        if(lootOutput.Premium.Quantity > 0)
        {
            lootOutput.Items.Add(new LootTableEvaluatorOutput.Item
                                {
                                    Type = Lornetro.SimLootType.Premium,
                                    DefaultQuantity = lootOutput.Premium.Quantity,
                                    ReferenceID = lootOutput.Premium.ReferenceID
                                }
            );
        }

        if(lootOutput.Stamina.Quantity > 0)
        {
            lootOutput.Items.Add(new LootTableEvaluatorOutput.Item
                                {
                                    Type = Lornetro.SimLootType.Stamina,
                                    DefaultQuantity = lootOutput.Stamina.Quantity,
                                    ReferenceID = lootOutput.Stamina.ReferenceID
                                }
            );
        }
        
        if(lootOutput.Social.Quantity > 0)
        {
            lootOutput.Items.Add(new LootTableEvaluatorOutput.Item
                                {
                                    Type = Lornetro.SimLootType.Social,
                                    DefaultQuantity = lootOutput.Social.Quantity,
                                    ReferenceID = lootOutput.Social.ReferenceID
                                }
            );
        }

        if(lootOutput.APVPCoin.Quantity > 0)
        {
            lootOutput.Items.Add(new LootTableEvaluatorOutput.Item
                                {
                                    Type = Lornetro.SimLootType.AsyncPVPCoin,
                                    DefaultQuantity = lootOutput.APVPCoin.Quantity,
                                    ReferenceID = lootOutput.APVPCoin.ReferenceID
                                }
            );
        }


        if(lootOutput.APVPTicket.Quantity > 0)
        {
            lootOutput.Items.Add(new LootTableEvaluatorOutput.Item
                                {
                                    Type = Lornetro.SimLootType.AsyncPVPTicket,
                                    DefaultQuantity = lootOutput.APVPTicket.Quantity,
                                    ReferenceID = lootOutput.APVPTicket.ReferenceID
                                }
            );
        }
    }

    public void InitializeScreen(List<ItemViewModel> itemViewModels, string screenOwner)
    {
        this.screenOwner = screenOwner;
        titleLabel.text = LocManager.Instance.GetLocString(_deaherJasers);

        ConfigureRewards(itemViewModels);

        InitializeScreenShared();
    }

    /// <summary>
    /// Flattens every item delta of every instance output into one view model each, showing
    /// quantityDelta as the quantity; OnClose is overwritten even with null.
    /// </summary>
    public void InitializeScreen(ItemTxResponse.TxOutputDTO output, Action onClose, string screenOwner)
    {
        OnClose = onClose;

        List<ItemViewModel> itemViewModels = new List<ItemViewModel>();
        for(int i = 0; i < output.txInstanceOutputs.Length; i++)
        {
            ItemTxResponse.TxOutputDTO.TxInstanceOutputDTO txInstanceOutputDTO = output.txInstanceOutputs[i];

            for(int j = 0; j < txInstanceOutputDTO.itemDeltas.Length; j++)
            {
                var item = txInstanceOutputDTO.itemDeltas[j];
                var definition = GetDefinitionForLootItem(item.itemDef_id);
                var simLootType = InventoryTools.ItemDefIdToSimLootType(item.itemDef_id);
                itemViewModels.Add(new ItemViewModel(definition, simLootType, item.quantityDelta));
            }
        }

        InitializeScreen(itemViewModels, screenOwner);
    }

    /// <summary>
    /// Polls once per frame until IsTransitioning is false, then centers the grid on the given
    /// child.
    /// </summary>
    IEnumerator CenterOnChild(UICenterOnChild centerOnChild, Transform child)
    {
        while(IsTransitioning)
            yield return null;
        
        centerOnChild.CenterOn(child);

        yield break;
    }
    
    Lornetro.SimItemDefinition GetDefinitionForLootItem(LootTableEvaluatorOutput.Item item)
    {
        return GetDefinitionForLootItem(item.Type, item.ReferenceID);
    }


    Lornetro.SimItemDefinition GetDefinitionForLootItem(long itemDefId)
    {
        Lornetro.SimLootType type = InventoryTools.ItemDefIdToSimLootType(itemDefId);

        return GetDefinitionForLootItem(type, itemDefId);
    }

    /// <summary>
    /// Seven item types are read from the data manager's tunable list for that type, which casts
    /// the loot type to SimDataTypes and uses itemDefId as a list index, so the id must lie within
    /// that list. Resource and currency types get a new definition whose name and description are
    /// the enum name, with star level 5. Any type outside both groups returns null.
    /// </summary>
    Lornetro.SimItemDefinition GetDefinitionForLootItem(Lornetro.SimLootType type, long itemDefId)
    {
        switch(type)
        {
            case Lornetro.SimLootType.Character:
            case Lornetro.SimLootType.Rune:
            case Lornetro.SimLootType.Soul:
            case Lornetro.SimLootType.Talisman:
            case Lornetro.SimLootType.Echo:
            case Lornetro.SimLootType.Key:
            case Lornetro.SimLootType.Fragment:
                
                var list = GameLoader.DataManager.GetAllTunableObjectsOfType((Lornetro.SimDataTypes)type);

                // The "as" cast gives null when the entry is not a SimItemDefinition.
                return list[(int)itemDefId] as Lornetro.SimItemDefinition;

            case Lornetro.SimLootType.ProgressionItemSecretLocation:
            case Lornetro.SimLootType.StoryItemTemporalShardPast:
            case Lornetro.SimLootType.StoryItemTemporalShardFuture:
            case Lornetro.SimLootType.StoryItemBookOfSouls:
            case Lornetro.SimLootType.XP:
            case Lornetro.SimLootType.Gold:
            case Lornetro.SimLootType.PlayerXP:
            case Lornetro.SimLootType.Premium:
            case Lornetro.SimLootType.Social:
            case Lornetro.SimLootType.AsyncPVPTicket:
            case Lornetro.SimLootType.Modifier:
            case Lornetro.SimLootType.Stamina:

                return  new Lornetro.SimItemDefinition (Lornetro.SimDataTypes.ResourceType)
                        { 
                            id          = (int)itemDefId,
                            name        = type.ToString(),
                            locDescription = type.ToString(),
                            starLevel = 5
                        }; 
        }

        return null;
    }

    /// <summary>
    /// Sums item quantities, not item entries: quantities 3 and 2 give 5 and the substituted plural
    /// string; a total of exactly 1 uses the singular string, and 0 uses the plural form.
    /// </summary>
    void ConfigureRewards(LootTableEvaluatorOutput loot)
    {
        long totalRewardsCount = 0;
        foreach(var item in loot.Items)
        {
            totalRewardsCount += item.Quantity;
        }

        resultLabel.text = totalRewardsCount == 1 ? LocManager.Instance.GetLocString(_geornyStolt) : LocManager.Instance.GetSubstitutedLocString(_sardlyonthZion, new string[]{_disditeBagude}, new object[]{totalRewardsCount});

        rewardsArrayGen.Generate(loot.Items, CreateViewGameObjectForLoot);
    }

    void ConfigureRewards(List<ItemViewModel> itemViewModels)
    {
        // Counts view models rather than their quantities, so two models of quantity 10 each show
        // a count of 2.
        long totalRewardsCount = itemViewModels.Count;

        resultLabel.text = totalRewardsCount == 1 ? LocManager.Instance.GetLocString(_strayGristlyStale) : LocManager.Instance.GetSubstitutedLocString(_querelryMok, new string[]{_vikalFlagdyl}, new object[]{totalRewardsCount});

        rewardsArrayGen.Generate(itemViewModels, CreateViewGameObjectForLoot);
    }

    /// <summary>
    /// Sums quantities across all tagged outputs; the label rule is the same as in the other
    /// overloads.
    /// </summary>
    void ConfigureRewards(List<TaggedLootOutput> output)
    {
        long totalRewardsCount = 0;
        for(int j = 0; j < output.Count; j++)
        {
            foreach(var lootOutputItem in output[j].lootOutput.Items)
            {
                totalRewardsCount += lootOutputItem.Quantity;
            }
        }

        resultLabel.text = totalRewardsCount == 1 ? LocManager.Instance.GetLocString(_hookStolokeThermim) : LocManager.Instance.GetSubstitutedLocString(_moxlepackDoentoebe, new string[]{_cetyl_Feor}, new object[]{totalRewardsCount});
        
        // One element per item, each under its output's tag
        rewardsArrayGen.Generate(output.SelectMany(tagged => tagged.lootOutput.Items.Select(item => new TaggedLootOutput { lootOutput = new LootTableEvaluatorOutput { Items = { item } }, descLoc = tagged.descLoc })),
                                 CreateViewGameObjectForLootWithTag);
    }
    
    /// <summary>
    /// Converts a loot item into a view model and reuses the view-model overload; the casts to int
    /// wrap long quantities beyond the int range.
    /// </summary>
    public void CreateViewGameObjectForLoot(LootTableEvaluatorOutput.Item item, GameObject prefab)
    {
        Lornetro.SimItemDefinition definition = GetDefinitionForLootItem(item);

        // If screen owner is loot table gallery alternative quantity is used for gold
        int quantity = (screenOwner == LootResultScreenModes.GALLERY && item.Type == Lornetro.SimLootType.Gold) ? (int)item.AlternativeQuantity : (int)item.Quantity;

        ItemViewModel viewModel = new ItemViewModel(definition, item.Type, quantity);

        CreateViewGameObjectForLoot(viewModel, prefab);
    }

    /// <summary>
    /// Configures the prefab's RewardListElement for each item in the wrapper with the wrapper's
    /// descLoc label, using the same quantity rule as the untagged version.
    /// </summary>
    public void CreateViewGameObjectForLootWithTag(TaggedLootOutput taggedOuput, GameObject prefab)
    {
        for(int i = 0; i < taggedOuput.lootOutput.Items.Count; i++)
        {
            LootTableEvaluatorOutput.Item item = taggedOuput.lootOutput.Items[i];
            Lornetro.SimItemDefinition definition = GetDefinitionForLootItem(item);

            // If screen owner is loot table gallery alternative quantity is used for gold
            int quantity = (screenOwner == LootResultScreenModes.GALLERY && item.Type == Lornetro.SimLootType.Gold) ? (int)item.AlternativeQuantity : (int)item.Quantity;

            ItemViewModel viewModel = new ItemViewModel(definition, item.Type, quantity);

            RewardListElement reward = prefab.GetComponent<RewardListElement>();
            reward.Configure(viewModel, taggedOuput.descLoc, HandleRewardItemPress, HandleRewardItemDrag);

            GameObject go =  reward.gameObject;
            // Elements of the Loot type sit 25 units higher than the others.
            go.transform.localPosition = viewModel.LootType == Lornetro.SimLootType.Loot ? new Vector3(0, 25) : Vector3.zero;
            go.transform.localScale = Vector3.one;
            rewardList.Add(go.transform);
        }
    }

    /// <summary>
    /// Wires the element's press and drag events to this screen's hold and tooltip handling and
    /// shows no tag label.
    /// </summary>
    public void CreateViewGameObjectForLoot(ItemViewModel itemViewModel, GameObject prefab)
    {
        RewardListElement reward = prefab.GetComponent<RewardListElement>();
        GameObject go =  reward.gameObject;

        reward.Configure(itemViewModel, string.Empty, HandleRewardItemPress, HandleRewardItemDrag);
        go.transform.localPosition = itemViewModel.LootType == Lornetro.SimLootType.Loot ? new Vector3(0, 25) : Vector3.zero;
        go.transform.localScale = Vector3.one;
        rewardList.Add(go.transform);
    }

    /// <summary>
    /// Same as SetOkAction, so it replaces any okAction already set.
    /// </summary>
    public void SetCloseAction(Action action)
    {
        SetOkAction(action);
    }

    /// <summary>
    /// Returns null when no action is registered for the key.
    /// </summary>
    public Action GetOpenAction(string key)
    {
        Action action = null;
        if(openActions.TryGetValue(key, out action))
            return action;

        return null;
    }

    public void AddOpenAction(string key, Action openAction)
    {
        openActions.Add(key, openAction);
    }

    public void SetOkAction(Action action)
    {
        okAction = action;
    }
    
    /// <summary>
    /// Does nothing unless the screen is pushed. After PopMe, it ends inventory management if that
    /// was started, then runs okAction once and clears it. OnClose runs last and stays assigned for
    /// later closes.
    /// </summary>
    [RagTagButton("Ok_Btn")]
    public void Close()
    {
        if(IsPushed)
        {
            PopMe();

            if(managementStarted)
            {
                // The sale completes asynchronously; managementStarted is reset only when the
                // response is OK.
                SellTalismans();
                infoPanel.OnSellConfirmed -= UpdateRewardList;
            }
            
            if(okAction != null)
            {
                okAction();
                okAction = null;
            }

            if(OnClose != null)
                OnClose();
        }
    }

    [RagTagButton("Close_Btn")]
    public void OnCloseBtn()
    {
        Close();
    }

    /// <summary>
    /// Ends inventory management, mapping a non-OK result code to a specific description and using
    /// the UPINV01 text for codes not listed. Both non-OK results and request failures push an
    /// error popup whose retry resets the app; the failure handler returns true.
    /// </summary>
    void SellTalismans()
    {
        BlackcombOnlineManager.Instance.Client.InventoryClient.EndInventoryManagement().WithSuccessHandler
        (
            (BlackcombItemTxUpdateResponse resp) =>
            {
                //if there was an issue delivering the response to the store rewards context
                if(resp.Result != ItemTxResultCodes.OK)
                {
                    var description = _dErr.GetString(DisplayedErrorCodes.DEC.UPINV01);

                    switch(resp.Result)
                    {
                        case ItemTxResultCodes.FAILED_BAD_DATA:
                            description = _dErr.GetString(DisplayedErrorCodes.DEC.UPINV02);
                            break;
                        case ItemTxResultCodes.FAILED_INV__INCOMPLETE:
                            description = _dErr.GetString(DisplayedErrorCodes.DEC.UPINV03);
                            break;
                        case ItemTxResultCodes.FAILED_INV__NO_STACK_SPACE:
                            description = _dErr.GetString(DisplayedErrorCodes.DEC.UPINV04);
                            break;
                        case ItemTxResultCodes.FAILED_INV__OTHER:
                            description = _dErr.GetString(DisplayedErrorCodes.DEC.UPINV05);
                            break;
                        case ItemTxResultCodes.FAILED_INV__NO_INVENTORY:
                            description = _dErr.GetString(DisplayedErrorCodes.DEC.UPINV06);
                            break;
                        case ItemTxResultCodes.FAILED_INV__NO_ITEMS:
                            description = _dErr.GetString(DisplayedErrorCodes.DEC.UPINV07);
                            break;
                        case ItemTxResultCodes.FAILED_INV__NO_SPACE:
                            description = _dErr.GetString(DisplayedErrorCodes.DEC.UPINV08);
                            break;
                        case ItemTxResultCodes.FAILED_INV__UNKNOWN_ITEM:
                            description = _dErr.GetString(DisplayedErrorCodes.DEC.UPINV09);
                            break;
                        case ItemTxResultCodes.FAILED_INV__WRONG_PLAYER:
                            description = _dErr.GetString(DisplayedErrorCodes.DEC.UPINV10);
                            break;
                    }

                    ScreenManager.Instance.PushScreen<GenericPopupOne>().FillWithErrorCode(_dErr.GetString(DisplayedErrorCodes.DEC.UPINV00), DisplayedErrorScreens.DES.GP1RETRY1, descriptionOverride: description, retryAction: Utility.GameFlowHelpers.ResetApp);
                }
                else
                {
                    managementStarted = false;
                }
            }
        ).WithFailureHandler
        (
            (IRequestInfo reqInfo, int reason, string desc) =>
            {
                ScreenManager.Instance.PushScreen<GenericPopupOne>().FillWithErrorCode(_dErr.GetString(DisplayedErrorCodes.DEC.UPINV00), DisplayedErrorScreens.DES.GP1RETRY1, retryAction: Utility.GameFlowHelpers.ResetApp);
                return true;
            }
        ).Execute();
    }

    /// <summary>
    /// The seeds run from debugSeed upward, so debugSeed 1 and debugLootPools 5 evaluate the same
    /// table with seeds 1 to 5; single-reward mode uses only debugSeed.
    /// </summary>
    List<LootTableEvaluatorOutput> GetFakeLoot(bool singleReward, int version)
    {
        var lootOutput = new List<LootTableEvaluatorOutput>();

        //get fake loot output info
        Lornetro.SimLootGraphNodeDefinition lootTable = GameLoader.DataManager.GetLootTable(debugLootTableId, version);

        if(!singleReward)
        {
            for(int i = 0; i < debugLootPools; i++)
                lootOutput.Add(EvaluateLoot(lootTable, debugSeed + i, version));
        }
        else
            lootOutput.Add(EvaluateLoot(lootTable, debugSeed, version));

        return lootOutput;
    }

    /// <summary>
    /// Evaluates one loot table parameter with a random provider seeded by the argument, so a given
    /// seed gives the same output each time.
    /// </summary>
    LootTableEvaluatorOutput EvaluateLoot(Lornetro.SimLootGraphNodeDefinition lootTable, int seed,int version)
    {
        var lootInput = new LootTableEvaluatorInput();

        var parameter = new LootTableEvaluatorInput.Parameter();
        parameter.LootTable = lootTable;
        parameter.Version = version;

        lootInput.Parameters.Add(parameter);

        var lootOutput = BlackcombLootEvaluator.Evaluate(lootInput, GameLoader.DataManager, new blackcomb.common.random.MonoRandomProvider(seed));
        
        return lootOutput;
    }

    /// <summary>
    /// The hold threshold is TapHoldDisplayTime divided by 100, compared against Time.time; a value
    /// of 50 needs a hold longer than 0.5.
    /// </summary>
    void LateUpdate()
    {
        if(IsPushed && pressedElement != null)
        {
            float heldTime = Time.time - pressTime;
            if( heldTime > Lornetro.GlobalVars.TapHoldDisplayTime/100.0f)
            {
                // HandleRewardItemHeld clears pressedElement, so the tooltip opens once per press
                // rather than every frame.
                HandleRewardItemHeld(pressedElement);
            }
        }
    }
    
    /// <summary>
    /// Any drag cancels a pending hold and hides the tooltip.
    /// </summary>
    void HandleRewardItemDrag(Vector2 delta, RewardListElement item)
    {
        pressedElement = null;
        HideToolTip();
    }

    /// <summary>
    /// A press starts the hold timer on that element; a release cancels it and hides the tooltip.
    /// </summary>
    void HandleRewardItemPress(bool pressed, RewardListElement item)
    {
        if(pressed)
        {
            pressTime = Time.time;
            pressedElement = item;
        }
        else
        {
            pressedElement = null;
            HideToolTip();
        }
    }

    // Used to show the tooltip when holding down over the item
    void HandleRewardItemHeld(RewardListElement item)
    {
        // Hide tooltip if it is not null in order to move the tooltip on other items
        if(tooltip != null) HideToolTip();

        ShowToolTip(item);
        pressedElement = null;
    }

    /// <summary>
    /// Talismans go to the info panel when the match-end list of gained talismans exists, but only
    /// if a gained entry matches the item's definition id. All other items use the small tooltip,
    /// placed at the element's position with this panel's depth.
    /// </summary>
    void ShowToolTip(RewardListElement item)
    {
        var viewModel = item.ItemView.GetModel();
        var recentlyGainedTalismans = BlackcombOnlineManager.Instance.Client.MatchClient.MatchEndInfo.talismansGained;
        if(viewModel.LootType == Lornetro.SimLootType.Talisman && recentlyGainedTalismans != null && recentlyGainedTalismans.Count >= 0)
        {
            if(infoPanel == null)
                return;

            viewedElement = item;
            var def = GameLoader.DataManager.GetTunableObjectOfType(Lornetro.SimDataTypes.Talisman, (int)viewModel.ItemDefId, 1) as Lornetro.SimTalismanDefinition;
            // Picks the first gained entry with the same definition id, so duplicates of one
            // talisman resolve to the same entry.
            var dto = recentlyGainedTalismans.FirstOrDefault(x => x.itemDef_id == viewModel.ItemDefId);

            if(dto == null)
                return;

            var player = new PlayerTalismanViewModel(def, new blackcomb.common.ItemInstanceWrapper(dto));

            // Closing the info panel clears viewedElement.
            infoPanel.Configure(player, () =>
                                {
                                    viewedElement = null;
                                });
        }
        else
        {
            if(tooltip == null)
            {
                // The tooltip is created once under content and reused for later items.
                Transform go = Instantiate(smallToolTipPrefab);
                go.parent = content;
                tooltip = go.GetComponent<Tooltip>();
            }

            tooltip.Configure(viewModel.Name, viewModel.Description, item.transform.position, tooltipPivot, tooltipOffsetX, tooltipOffsetY, null,GetComponent<UIPanel>().depth);
        }
    }

    /// <summary>
    /// Holds the element whose talisman the info panel is showing; UpdateRewardList relabels it.
    /// </summary>
    RewardListElement viewedElement;
    /// <summary>
    /// Runs when the info panel confirms a sale. It relabels the viewed element and removes the
    /// sold entry from the gained list, so a later hold on that element finds no match and opens
    /// nothing. The grid is then repositioned.
    /// </summary>
    void UpdateRewardList(PlayerTalismanViewModel viewModel)
    {
        viewedElement.SetTagLabel(LocManager.Instance.GetLocString(_tigeTepty));
        BlackcombOnlineManager.Instance.Client.MatchClient.MatchEndInfo.talismansGained.Remove(viewModel.ItemDTO);

        rewardsGrid.Reposition();
    }

    /// <summary>
    /// Closes the tooltip only when it is visible and keeps the instance for reuse.
    /// </summary>
    void HideToolTip()
    {
        if(tooltip != null)
        {
            if ( tooltip.IsVisible )
            {
                tooltip.Close();
            }
        }
    }
}

/*
 * Builds and starts a chain of home-screen popups. SetUp picks which popups apply, in a fixed
 * order, and fetches a screen for each. It links them so that closing one runs the next one's open
 * action, and the last close sets PresentationComplete. The session-start checks run only while
 * isNewSession is true; it starts true, HandlePlayerSwitched sets it again, and each SetUp clears
 * it. Bulk gift contents and match escrow loot are merged per item id into item view models before
 * their loot screens show.
 */
using System.Collections.Generic;
using System.Linq;
using Lornetro;
using online.client.services.bulkgift;
using online.common.services.bulkgift;
using online.common.services.itemtx;
using online.common.services.photon;
using TalviNia.Analytics;
using TalviNia.Store;
using UnityEngine;

public class PopUpManager : Singleton<PopUpManager> {
    public HomeScreenWidgetTable widgetTable;

    /// <summary>
    /// Filled by WasBulkGiftsReceived; SetupBulkGifts reads bulkGifts, so it relies on that check
    /// having run earlier in the same SetUp.
    /// </summary>
    private BulkGiftClient bulkGiftClient;
    private List<BulkGiftDTO> bulkGifts;

    private blackcomb.common.services.match.SocialPointsDto[] cachedArray, metaArray;

    private string[] screenNames;
    /// <summary>
    /// When true, stops the settings-driven rate popup, though the "Rate" debug override in
    /// PopRateApp still forces it.
    /// </summary>
    public bool popRateApp = false;

    /// <summary>
    /// SetupBulkGifts appends to this list, and nothing in this class empties it, so entries from
    /// every bulk gift setup stay in it.
    /// </summary>
    public List<ItemViewModel> itemViewModels = new List<ItemViewModel>();
    /// <summary>
    /// Screen names for the current SetUp; list order is the order in which the popups are shown.
    /// </summary>
    private List<string> screensToPush = new List<string>();
    private bool isNewSession = true;

    #region Constants

    private const string DAILY_REWARDS = "CalendarRewardsScreen";
    private const string BULK_GIFT = "LootResultScreenPopup";
    private const string SOCIAL_POINTS = "DeltaSocialPointsScreen";
    private const string RATE_APP = "RateAppPopupScreen";
    private const string APVP_REWARDS = "APvpRewardsPopup";
    /// <summary>
    /// Holds the same string as APVP_REWARDS, so an entry added under either name matches the
    /// APVP_REWARDS_STARTUP case in SetUp and gets the continued-rewards labels.
    /// </summary>
    private const string APVP_REWARDS_STARTUP = "APvpRewardsPopup";
    private const string MATCH_ESCROW_REWARDED = "MatchEscrowRewarded";
    private const string STARTER_PACK = "MoreInfoStarterPackScreen";
    private const string L_STARTER_PACK = "MoreInfoLStarterPackScreen";
    private const string REWARDS_SCREEN = "LootResultScreenPopup";
    private const string SACRIFICE_LOOT = "SacrificeLoot";
    private const string VORTEX_LOOT = "VortexLoot";
    private const string REWARD_EVENT_NP = "EventRewardCalendarScreen";

    #endregion

    /// <summary>
    /// Parallel to screensToPush: index i holds the screen for name i. It is rebuilt on every
    /// SetUp.
    /// </summary>
    public IPopUpManager[] screens;

    /// <summary>
    /// False while a chain is running. The last screen's close action sets it true, or SetUp sets
    /// it true at once when no popup applies.
    /// </summary>
    public bool PresentationComplete {
        get;
        private set;
    }

    public bool IsStarterPackEnabled {
        get {
            bool variable;
            // A value that does not parse as a boolean leaves variable false. The result is true
            // only when the manager exists, is initialized and the flag parses as true.
            bool.TryParse(LeanplumManager.variables["show_starter_pack"].valueString, out variable);
            return Singleton<LeanplumManager>.Exists && Singleton<LeanplumManager>.Instance.initialized && variable;
        }
    }

    public static new void ResetStaticVariables() {
        Singleton<PopUpManager>.SingletonResetStaticVariables();
    }

    private void Start() {
        Singleton<BlackcombLoginFlow>.Instance.onPlayerStartSucceed += HandlePlayerSwitched;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        // The Exists check means no unsubscribe is tried once the login flow singleton is gone.
        if (Singleton<BlackcombLoginFlow>.Exists) {
            Singleton<BlackcombLoginFlow>.Instance.onPlayerStartSucceed -= HandlePlayerSwitched;
        }
    }

    private void HandlePlayerSwitched() {
        // Setting the flag here makes the next SetUp include the session-start popups, even when
        // the home screen is not ready yet and SetUp is not called below.
        isNewSession = true;
        // Re-setup the pop up flow on the home screen, when the player has switched.
        if (ScreenManager.Instance.StackContains<HomeScreen>() &&
            ScreenManager.Instance.GetScreenInstance<HomeScreen>().state == BlackcombScreen.State.Initialized) {
            SetUp();
            widgetTable.SetUp();
        }
    }

    /// <summary>
    /// Collects names in display order, builds the screens, links them and opens the first. For
    /// example, a new session with a collectable daily reward and the rate popup gives [calendar,
    /// rate]: the calendar's close opens the rate popup, and the rate popup's close sets
    /// PresentationComplete.
    /// </summary>
    public void SetUp() {
        screensToPush.Clear();
        if (isNewSession) {
            if (IsDailyRewardCollectable())
                screensToPush.Add(DAILY_REWARDS);
            if (Singleton<SpecialOffersManager>.Instance.EventRewardManager.IsRewardAvailableForClaim(EventRewardType.NEW_PLAYER)) {
                screensToPush.Add(REWARD_EVENT_NP);
            }
            if (WasBulkGiftsReceived())
                screensToPush.Add(BULK_GIFT);
            if (WasSocialPointsRewarded())
                screensToPush.Add(SOCIAL_POINTS);
            // In a new session the period PvP reward comes right after social points; the later
            // check at the APVP_REWARDS line is skipped by its !isNewSession guard, so it is added
            // only once.
            if (CollectPvpPeriodReward())
                screensToPush.Add(APVP_REWARDS_STARTUP);
            if (Singleton<SacrificeManager>.Instance.UnclaimedSacrificeLoot != null) {
                screensToPush.Add(SACRIFICE_LOOT);
            }
            if (Singleton<SacrificeManager>.Instance.UnclaimedVortexLoot != null) {
                screensToPush.Add(VORTEX_LOOT);
            }
        }
        // The rate and starter pack popups are checked on every SetUp, not only at session start.
        if (PopRateApp())
            screensToPush.Add(RATE_APP);
        if (IsStarterPackEnabled) {
            if (widgetTable.popStarterPack)
                screensToPush.Add(STARTER_PACK);
            if (widgetTable.popLegendaryStarterPack)
                screensToPush.Add(L_STARTER_PACK);
        }
        if (!isNewSession && CollectPvpPeriodReward())
            screensToPush.Add(APVP_REWARDS);
        var tutorialManager = ServiceLocator.Get<BlackcombTutorialManager>();
        if (tutorialManager.IsTutorialActive == false) {
            // Escrow rewards are always added last and only outside an active tutorial.
            if (BlackcombOnlineManager.Instance.EscrowResults.Count > 0)
                screensToPush.Add(MATCH_ESCROW_REWARDED);
        }

        screens = new IPopUpManager[screensToPush.Count];
        for (int i = 0; i < screensToPush.Count; i++) {
            // Reset before any links are built. It stays false until the last screen closes.
            PresentationComplete = false;
            switch (screensToPush[i]) {
            case STARTER_PACK:
                var pack = ScreenManager.Instance.GetOrCreateUnstackedScreen(STARTER_PACK) as MoreInfoStarterPackScreen;
                screens[i] = pack;
                pack.AssignButton(widgetTable.starterPackButton);
                break;
            case L_STARTER_PACK:
                var lPack = ScreenManager.Instance.GetOrCreateUnstackedScreen(L_STARTER_PACK) as MoreInfoLStarterPackScreen;
                screens[i] = lPack;
                lPack.AssignButton(widgetTable.legendaryStarterPackBtn);
                break;
            case BULK_GIFT:
                SetupBulkGifts();
                // Bulk gift view models must be built before the loot screen is fetched.
                screens[i] = ScreenManager.Instance.GetOrCreateUnstackedScreen(BULK_GIFT) as IPopUpManager;
                break;
            case RATE_APP:
                screens[i] = ScreenManager.Instance.GetOrCreateUnstackedScreen(RATE_APP) as IPopUpManager;
                break;
            // Also matches entries added as APVP_REWARDS, because both constants share one string.
            case APVP_REWARDS_STARTUP:
                var apvpRewards = ScreenManager.Instance.GetOrCreateUnstackedScreen(APVP_REWARDS) as APvpRewardsPopup;
                screens[i] = apvpRewards;
                apvpRewards.ConfigureLabels("continued_period_rewards", "aPVP_rewards.continued_rewards_header", "aPVP_rewards.no_more_rewards");
                break;
            case MATCH_ESCROW_REWARDED: 
                var escrowRewardsScreen = ScreenManager.Instance.GetOrCreateUnstackedScreen(MATCH_ESCROW_REWARDED) as LootResultScreenPopup;
                // On open, the action merges all escrow loot into one result screen and removes
                // the collected gifts from the bulk gift client. EscrowResults is cleared only on
                // OK, so until then a later SetUp finds Count > 0 and adds this popup again.
                escrowRewardsScreen.AddOpenAction("escrow_reward_title", () => {
                    BulkGiftClient client = BlackcombOnlineManager.Instance.Client.BulkGiftClient;

                    List<blackcomb.common.services.loot.LootTableEvaluatorOutput> outputs = (from x in BlackcombOnlineManager.Instance.EscrowResults
                                                                                             select x.lootOutput).ToList();
                    ScreenManager.Instance.PushScreen<LootResultScreenPopup>().InitializeScreen(SetupViewModels(outputs), "screen_title_victory");
                    client.RemoveAllGiftsCollectedAndUpdateUserCache();

                    escrowRewardsScreen.SetOkAction(() => {
                        BlackcombOnlineManager.Instance.EscrowResults.Clear();
                    });
                });
                screens[i] = escrowRewardsScreen;
                break;
            case SACRIFICE_LOOT:
                var sacrificeLootScreen = ScreenManager.Instance.GetOrCreateUnstackedScreen(SACRIFICE_LOOT) as LootResultScreenPopup;
                // The loot is claimed only when the pushed result popup closes; the Exists check
                // skips the claim if the sacrifice manager is gone by then.
                sacrificeLootScreen.AddOpenAction("open_sacrifice_loot", () => {
                    LootResultScreenPopup popup = ScreenManager.Instance.PushScreen<LootResultScreenPopup>();
                    popup.InitializeScreen(Singleton<SacrificeManager>.Instance.UnclaimedSacrificeLoot, "screen_title_victory");
                    popup.OnClose = () => {
                        if (Singleton<SacrificeManager>.Exists) {
                            Singleton<SacrificeManager>.Instance.ClaimSacrificeLoot();
                        }
                    };
                });
                screens[i] = sacrificeLootScreen;
                break;
            case VORTEX_LOOT:
                var vortexLoot = ScreenManager.Instance.GetOrCreateUnstackedScreen(VORTEX_LOOT) as LootResultScreenPopup;
                // Same flow as the sacrifice loot, using the vortex loot, its claim call and a
                // different title.
                vortexLoot.AddOpenAction("open_vortex_reward", () => {
                    LootResultScreenPopup popup = ScreenManager.Instance.PushScreen<LootResultScreenPopup>();
                    popup.InitializeScreen(Singleton<SacrificeManager>.Instance.UnclaimedVortexLoot, "gauntlet_rewards");
                    popup.OnClose = () => {
                        if (Singleton<SacrificeManager>.Exists) {
                            Singleton<SacrificeManager>.Instance.ClaimVortexLoot();
                        }
                    };
                });
                screens[i] = vortexLoot;
                break;
            case REWARD_EVENT_NP:
                var screen = ScreenManager.Instance.GetOrCreateUnstackedScreen(screensToPush[i]) as EventRewardCalendarScreen;
                screen.SetEventRewardType(EventRewardType.NEW_PLAYER);
                screens[i] = screen;
                break;
            default:
                // Handles the names without their own case: the daily rewards calendar and social
                // points.
                screens[i] = ScreenManager.Instance.GetOrCreateUnstackedScreen(screensToPush[i]) as IPopUpManager;
                break;
            }

            if (i > 0) {
                // The previous screen's close now opens this screen, fetched with this screen's
                // name. Screen 0 has no predecessor and is opened directly after the loop.
                screens[i - 1].SetCloseAction(screens[i].GetOpenAction(screensToPush[i]));
            }

            // With one screen, i is 0 and this is its only close action. With more, the earlier
            // screens keep the close actions linked above.
            if (i == screens.Length - 1) {
                IPopUpManager curScreen = screens[i];
                curScreen.SetCloseAction(() => {
                    PresentationComplete = true;
                });
            }
        }

        if (screens.Length > 0) {
            // The first popup opens only after every link exists, so each close already knows what
            // comes next.
            screens[0].GetOpenAction(screensToPush[0])();
        }
        if (screens.Length <= 0) {
            PresentationComplete = true;
        }
        // Cleared even when nothing was shown, so later calls skip the session-start checks until
        // a player switch.
        isNewSession = false;
    }

    /// <summary>
    /// Needs the mandatory tutorials completed, the cache's rewardWasCollected flag and the daily
    /// rewards manager reporting availability; any one failing gives false.
    /// </summary>
    bool IsDailyRewardCollectable() {
        //Tutorials must be passed before opening the calendar
        if (!ServiceLocator.Get<BlackcombTutorialManager>().AreMandatoryTutorialsCompleted()) {
            return false;
        }
        var dailyRewardsManager = ServiceLocator.Get<BlackcombDailyRewardsManager>();
        return BlackcombOnlineManager.Instance.Client.DailyRewardsClient.cache.rewardWasCollected && dailyRewardsManager.IsBlackcombDailyRewardsAvailable;
    }

    bool WasBulkGiftsReceived() {
        // Stores the client and gift list in fields for SetupBulkGifts to use later in the same
        // SetUp.
        bulkGiftClient = BlackcombOnlineManager.Instance.Client.BulkGiftClient;
        bulkGifts = bulkGiftClient.cacheGiftsCollected;
        if (bulkGifts.Count > 0)
            return true;
        return false;
    }

    bool WasSocialPointsRewarded() {
        return !BlackcombOnlineManager.Instance.SocialPointsReward.IsNullOrEmpty();
    }

    bool CollectPvpPeriodReward() {
        // True when the PvP client asks for the period reward popup or the "APvPReward" debug
        // override is on.
        return BlackcombOnlineManager.Instance.Client.APVPClient.ShowPeriodRewardPopup || GameLoader.DebugPopupHelper.ShouldShowPopup("APvPReward");
    }

    bool PopRateApp() {
        // The debug override returns before any world or settings checks run.
        if (GameLoader.DebugPopupHelper.ShouldShowPopup("Rate"))
            return true;

        Dictionary<int, SimTunableObject> tob = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.World, TuneDataType.io2Def);
        // Uses the world definition stored under key 6 and asks the quest client whether it is
        // unlocked.
        SimWorldDefinition tierpNone = tob[6] as SimWorldDefinition;
        bool isWorldUnlocked = tierpNone.IsUnlocked(BlackcombOnlineManager.Instance.Client.QuestClient);

        // All three must hold: the settings service says it is time, the world is unlocked and
        // popRateApp is still false.
        if (ServiceLocator.Get<SettingsService>().IsTimeToShowRatePopup && isWorldUnlocked && !popRateApp) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Merges the item transaction params of all gifts by in_ItemDef_id, then builds one view model
    /// per id. For example, gift A gives item 100 ×5, and gift B gives item 100 ×3 and item 200 ×1;
    /// the result is 100 ×8 and 200 ×1. The first param seen for an id is kept, and later
    /// quantities are added to it.
    /// </summary>
    void SetupBulkGifts() {
        List<ItemTxParamDTO> giftItemTxParams = new List<ItemTxParamDTO>();
        foreach (BulkGiftDTO gift in bulkGifts) {
            List<ItemTxParamDTO> itemTxParams = IAPManager.Instance.ItemTxClient.GetItemTxParamsFromItemTxId(gift.itemTx_id);
            foreach (ItemTxParamDTO param in itemTxParams) {
                bool found = false;
                foreach (ItemTxParamDTO giftparam in giftItemTxParams) {
                    if (giftparam.in_ItemDef_id == param.in_ItemDef_id) {
                        giftparam.outChangeQuantity += param.outChangeQuantity;
                        found = true;
                        break;
                    }
                }
                if (!found) {
                    giftItemTxParams.Add(param);
                }
            }
        }

        foreach (ItemTxParamDTO param in giftItemTxParams) {
            SimDataTypes type = BlackcombOnlineManager.Instance.Client.InventoryClient.GetSimDataType(param.in_ItemDef_id);
            int quantity = param.outChangeQuantity;
            SimItemDefinition def = null;
            // A resource type gets a new definition holding only the id, plus a loot type from the
            // id. Any other type uses the tunable definition stored under that id.
            if (type == SimDataTypes.ResourceType) {
                def = new SimItemDefinition(type) { id = (int)param.in_ItemDef_id };
                ItemViewModel viewModel = new ItemViewModel(def, InventoryTools.ItemDefIdToSimLootType((int)param.in_ItemDef_id), quantity);
                itemViewModels.Add(viewModel);
            } else {
                def = GameLoader.DataManager.GetAllTunableObjectsOfType(type, TuneDataType.io2Def)[(int)param.in_ItemDef_id] as SimItemDefinition;
                ItemViewModel viewModel = new ItemViewModel(def, quantity);
                itemViewModels.Add(viewModel);
            }
        }
    }

    /// <summary>
    /// Aggregates the loot output into a single list.
    /// </summary>
    /// <param name="lootOutput">Loot output.</param>
    List<ItemViewModel> SetupViewModels(IList<blackcomb.common.services.loot.LootTableEvaluatorOutput> lootOutput) {
        // Sums quantities per ReferenceID across all outputs, then builds one view model per id in
        // the same way as SetupBulkGifts. For example, item 7 ×2 in one output and item 7 ×3 in
        // another become one item 7 ×5. The view model order follows the dictionary's enumeration.
        List<ItemViewModel> viewModels = new List<ItemViewModel>();

        Dictionary<long, int> itemIdToQuantity = new Dictionary<long, int>();
        foreach (blackcomb.common.services.loot.LootTableEvaluatorOutput output in lootOutput) {
            // Remap the IDs and quantity.
            foreach (blackcomb.common.services.loot.LootTableEvaluatorOutput.Item item in output.Items) {
                int quantity;
                // A missing id leaves quantity at 0, so the first occurrence starts the sum.
                itemIdToQuantity.TryGetValue(item.ReferenceID, out quantity);
                // Each Quantity is cast to int before it is added.
                quantity += (int)item.Quantity;
                itemIdToQuantity[item.ReferenceID] = quantity;
            }
        }

        var client = BlackcombOnlineManager.Instance.Client.InventoryClient;
        foreach (KeyValuePair<long, int> map in itemIdToQuantity) {
            var itemDefId = map.Key;
            var quantity = map.Value;
            SimDataTypes type = client.GetSimDataType(itemDefId);
            SimItemDefinition def = null;
            if (type == SimDataTypes.ResourceType) {
                def = new SimItemDefinition(type) { id = (int)itemDefId };
                ItemViewModel viewModel = new ItemViewModel(def, InventoryTools.ItemDefIdToSimLootType((int)itemDefId), quantity);
                viewModels.Add(viewModel);
            } else {
                def = GameLoader.DataManager.GetAllTunableObjectsOfType(type, TuneDataType.io2Def)[(int)itemDefId] as SimItemDefinition;
                ItemViewModel viewModel = new ItemViewModel(def, quantity);
                viewModels.Add(viewModel);
            }
        }
        return viewModels;
    }
}

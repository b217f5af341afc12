/*
 * Drives the asynchronous PvP screen. On push it shows the currency overlay, builds the
 * tab-to-button map, forces the matchup panel to refresh from the server, shows the status bar and
 * tabs, and picks the starting tab from the transition payload. Each tab change restyles the four
 * tab buttons, switches to the StateCollection state named after the tab, and re-requests the
 * player's PvP data; that data fills the UserDefContext and may raise a version or reward popup.
 * Leaving through the back button also turns the currency overlay's mode off when the screen is
 * popped. PvpStatsScreen shows a PvpStatsDefinition through its context and closes itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TalviNia.Tags;
using TalviNia;
using blackcomb.common;
using blackcomb.common.services.asyncpvp;
using blackcomb.client.services.asyncpvp;
using Lornetro;
using online.common.services;

public partial class PvpScreen : BlackcombScreen
{
    /*********************
        PUBLIC INTERFACE
    *********************/

    public PvpScreen.Tabs CurrentTab
    {
        get
        {
            return currentTab;
        }
        set
        {
            // Setting the tab that is already current does nothing, so buttons, state and user
            // data are neither restyled nor refreshed.
            if(value == currentTab)
                return;

            // All four buttons are reset to the inactive sprite first, so only the chosen tab ends
            // up with the active one; ActivateButton reads btnDic, which OnEnterScreen must build
            // before any tab is set.
            DeactivateAllButtons();
            ActivateButton(value);

            // The state is looked up by the enum member's name, so StateCollection states must be
            // named exactly Matchup, Defense, Ranking and Rewards.
            _stateCollection.SetState(value.ToString(), false);
            currentTab = value;
            // Runs on every real tab change, not only the first, so each switch starts a new
            // player-data request.
            RefreshUserData();
        }
    }

    public void SetTab(PvpScreen.Tabs tab)
    {
        CurrentTab = tab;
    }

    /// <summary>
    /// Takes the tab from the payload of the current screen transition; Matchup is used when there
    /// is no PvpScreenModelPayload.
    /// </summary>
    public void SetTab()
    {
        var payload = ScreenTransitioner.Instance.GetScreenModelPayload() as PvpScreenModelPayload;
        if(payload != null)
            CurrentTab = payload.tab;
        else
            CurrentTab = PvpScreen.Tabs.Matchup;
    }

    private void Awake()
    {
        _stateCollection = this.GetComponent<StateCollection>();
        _context = this.GetComponent<UserDefContext>();

        // A resizer that is already assigned is kept; otherwise one is looked up on the status bar
        // container.
        if(resizer == null)
        {
            resizer = statusBarContainer.GetComponent<UIPercentageResizer>();
        }
    }

    private void ShowStatusAndTabs(bool show = true)
    {
        if(resizer != null)
        {
            resizer.SetWidgetAnchors();
        }

        statusBarContainer.SetActive(show);
        tabsContainer.SetActive(show);
    }

    private void InitializeBtnDic()
    {
        btnDic = new Dictionary<PvpScreen.Tabs, UIButton>();
        btnDic.Add(PvpScreen.Tabs.Matchup, matchUpButton);
        btnDic.Add(PvpScreen.Tabs.Defense, defenseButton);
        btnDic.Add(PvpScreen.Tabs.Ranking, rankingButton);
        btnDic.Add(PvpScreen.Tabs.Rewards, rewardsButton);
    }

    private IEnumerator OnEnterScreen()
    {
        // Cleared on each entry so that only a back-button exit from this visit resets the
        // currency mode in OnPop.
        this.returningToHomeScreen = false;

        if(ScreenManager.Instance.GetScreenOverlay<CurrencyOverlayScreen>() == null)
        {
            ScreenManager.Instance.ShowScreenOverlay<CurrencyOverlayScreen>();
        }

        CurrencyOverlayScreen.SetCurrencyMode(true);

        // Must run before SetTab, because the CurrentTab setter indexes btnDic through
        // ActivateButton.
        this.InitializeBtnDic();

        GameObject go = _stateCollection.GetState(PvpScreen.Tabs.Matchup.ToString());
        MatchupPanel matchupPanel = go.GetComponent<MatchupPanel>();

        if(matchupPanel != null)
        {
            // Set before SetTab activates any tab.
            matchupPanel.ForceServerRefresh = true;
        }

        this.ShowStatusAndTabs();
        this.SetTab();

        AppState.ChangeAppState(AppState.APP_STATE.PVP);

        // The loading overlay is hidden last, after the tab and the app state are set.
        if(ScreenManager.Instance.GetScreenOverlay<LoadingScreen>() != null)
        {
            ScreenManager.Instance.HideScreenOverlay<LoadingScreen>();
        }

        // All the work above runs synchronously; this yield only ends the coroutine after one
        // frame.
        yield return null;
    }

    private void RefreshUserData()
    {
        // SetCurrentUserData receives the UserDefinition for the context, and the success handler
        // then inspects the response. The two checks are independent, so one response can push
        // both the unsupported-version popup and the period-reward popup.
        APVPMatchManager.Instance.GetCurrentUserData(SetCurrentUserData).WithSuccessHandler((AsyncPVPGetPlayerDataResponse resp) =>
        {
            BlackcombAPVPClient client = BlackcombOnlineManager.Instance.Client.APVPClient;

            if(resp.result == AsyncPVPGetPlayerDataResponse.Result.UNSUPPORTED_VERSION)
            {
                // The unsupported-version state is recorded on the client before the popup
                // appears; the popup's confirm action returns to the home screen.
                client.SetPlayerLegitimacy(AsyncPVPGetPlayerDataResponse.Legitimacy.UNSUPPORTED_VERSION);

                ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(
                    LocManager.Instance.GetLocString("STRING_298"),
                    LocManager.Instance.GetLocString("STRING_499"),
                    () =>
                {
                    ScreenTransitioner.Instance.TransitionToMainScreen<HomeScreen>();
                });
            }

            if(client.ShowPeriodRewardPopup)
            {
                ScreenManager.Instance.PushScreen<GenericPopupFour>().Fill(
                    LocManager.Instance.GetLocString("su_reward_alert_title"),
                    LocManager.Instance.GetLocString("su_reward_alert_body"),
                    true, "STRING_60",
                    () =>
                    {
                        BlackcombScreenManager.GoToHomeScreen();
                    });
            }
        }).Execute(120f);
    }

    private void SetCurrentUserData(UserDefinition userDef)
    {
        _context.Data = userDef;
    }

    public override void OnPush()
    {
        base.OnPush();
        StartCoroutine(OnEnterScreen());
    }

    public override void OnPop()
    {
        base.OnPop();

        // True only when this visit ended through OnBackButton.
        if(returningToHomeScreen)
        {
            CurrencyOverlayScreen.SetCurrencyMode(false);
        }
    }

    public override void OnReturn(UIScreen fromScreen)
    {
        base.OnReturn(fromScreen);
    }

    private void OnEnable()
    {
        // Registered while enabled so other code can fetch this screen from
        // BlackcombServiceLocator; OnDisable removes it again.
        BlackcombServiceLocator.Register<PvpScreen>(this);
    }

    private void OnDisable()
    {
        BlackcombServiceLocator.Unregister<PvpScreen>();
    }

    private void Update()
    {
        // No input is handled while the screen is disabled or mid-transition.
        if(!enabled || IsTransitioning)
        {
            return;
        }

        // Escape acts as the back key, but only when input is enabled and this screen is on top;
        // the tutorial manager gets the first chance to consume it.
        if(ScreenManager.Instance.InputEnabled && Input.GetKeyDown(KeyCode.Escape))
        {
            if(IsOnTop)
            {
                if(!BlackcombServiceLocator.Get<BlackcombTutorialManager>().TryHandleBackButton())
                {
                    OnBackButton();
                }
            }
        }
    }

    [RagTagButton("Back_Btn")]
    public void OnBackButton()
    {
        // Set before the transition so that OnPop turns the currency mode off; the target opponent
        // data is cleared as the player leaves.
        this.returningToHomeScreen = true;
        APVPMatchManager.Instance.ResetTargetOpponentData();
        ScreenTransitioner.Instance.TransitionToMainScreen<HomeScreen>();
    }

    [RagTagButton("Matchup_Btn")]
    public void OnMatchupButton()
    {
        CurrentTab = PvpScreen.Tabs.Matchup;
    }


    [RagTagButton("Defense_Btn")]
    public void OnDefenseButton()
    {
        CurrentTab = PvpScreen.Tabs.Defense;
    }


    [RagTagButton("Ranking_Btn")]
    public void OnRankingButton()
    {
        CurrentTab = PvpScreen.Tabs.Ranking;
    }

    [RagTagButton("Rewards_Btn")]
    public void OnRewardsButton()
    {
        // The seen flag is written only once, on the first visit to the rewards tab.
        if(!NotificationService.Instance.HasSeenPvpRewardsTab())
        {
            NotificationService.Instance.UpdateHasSeenPvpRewardTab(true);
        }

        CurrentTab = PvpScreen.Tabs.Rewards;
    }

    [RagTagButton("Button - Stats")]
    public void OnStatsButton()
    {
        ScreenManager.Instance.PushScreen<PvpStatsScreen>().Configure(APVPMatchManager.Instance.APVPStatsDef);
    }

    [RagTagButton("Button - Redeem")]
    public void OnRedeemButton()
    {
        // The store is marked as seen only once the player holds at least as many of item 3007 as
        // the cheapest PvP catalog item costs. For example, 5 tokens against a lowest cost of 5
        // sets the flag, while 4 does not. The store opens either way.
        if(!NotificationService.Instance.HasSeenPvpStore())
        {
            var itemInstance = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(3007L);

            if (itemInstance != null)
            {
                int tokenCount = itemInstance.quantity;
                int lowestItemConst = StoreHelper.GetLowestCostItemInCatalog(StoreHelper.GetPVPStoreCatalogs());

                if(tokenCount >= lowestItemConst)
                {
                    NotificationService.Instance.UpdateHasSeenPvpStore(true);
                }
            }
        }
        
        ScreenManager.Instance.PushScreen<RealMoneyStoreScreen2>().Setup(StoreHelper.GetPVPStoreCatalogs(), 0);
    }

    /// <summary>
    /// Static so that any caller can open the profile popup for a UserInfo; the popup's action
    /// passes that user to MoreInfoProfileModal.InspectPlayer.
    /// </summary>
    public static void OnPlayerInfoButton(UserInfo userInfo)
    {
        ScreenManager.Instance.PushScreen<GenericPopupThree>("MoreInfoProfileModal").FillTemp(LocManager.Instance.GetLocString("STRING_623"),
                                                                                              LocManager.Instance.GetLocString("STRING_166"), false, "STRING_60", () =>
        {
            MoreInfoProfileModal.InspectPlayer(userInfo);
        }, false);
    }

    private void ActivateButton(PvpScreen.Tabs tab)
    {
        // The dictionary indexer throws KeyNotFoundException if InitializeBtnDic has not run yet.
        btnDic[tab].normalSprite = "ft_IconArrow";
    }

    private void DeactivateAllButtons()
    {
        matchUpButton.normalSprite = "ft_set_8";
        defenseButton.normalSprite = "ft_set_8";
        rankingButton.normalSprite = "ft_set_8";
        rewardsButton.normalSprite = "ft_set_8";
    }

    [RagTag("Matchup_Btn")]
    private UIButton matchUpButton;

    [RagTag("Defense_Btn")]
    private UIButton defenseButton;

    [RagTag("Ranking_Btn")]
    private UIButton rankingButton;

    [RagTag("Rewards_Btn")]
    private UIButton rewardsButton;

    [RagTag("Container - StatusBar")]
    private GameObject statusBarContainer;
    [RagTag("Container - Tabs")]
    private GameObject tabsContainer;

    /// <summary>
    /// Either assigned beforehand or taken from the status bar container in Awake; it may stay
    /// null, which ShowStatusAndTabs allows.
    /// </summary>
    private UIPercentageResizer resizer;
    private StateCollection _stateCollection;

    private UserDefContext _context;

    private bool returningToHomeScreen;
}


public class PvpStatsScreen : UIScreen
{
    /*********************
        PUBLIC INTERFACE
    *********************/


    private void Awake()
    {
        _context = GetComponent<PvpStatsDefContext>();
    }

    public void Configure(PvpStatsDefinition statsDef)
    {
        // Relies on _context having been fetched in Awake before Configure is called.
        _context.Data = statsDef;
    }

    [RagTagButton("Close_Btn")]
    public void Close()
    {
        PopMe();
    }

    private PvpStatsDefContext _context;
}

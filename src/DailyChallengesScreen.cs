/*
 * Drives the daily challenges screen, which has three tabbed reward panels (daily, mission,
 * achievement). OnPush registers the screen with the service locator, resets the panels and opens
 * the Challenges tab. Each panel reports presses and drags on reward items back to this screen,
 * and LateUpdate turns a long enough hold into a tooltip toggle. Leaving through the back button
 * first asks ChallengesManager to collect rewards, and the collect success or failure callback
 * then moves to the home screen. The return flag also controls whether Unsubscribe detaches those
 * callbacks.
 */
using UnityEngine;
using Lornetro;
using ExitGames.Client.Photon;
using online.common.services.photon;
using PathologicalGames;
using TalviNia;
using TalviNia.Tags;

public class DailyChallengesScreen : BlackcombScreen
{
    public static readonly string MISSION_ELEMENT = ("₍₩₳₳₩₯₮₌₩₳₴₅€₥₭₥₮₴");
    public static readonly string LIST_ELEMENT = ("⇑⇺⇳⇾⇾⇷⇼⇵⇷⇞⇻⇡⇦⇗⇾⇷⇿⇷⇼⇦");
    public static readonly string REWARD_ELEMENT = ("᷐᷿᷿᷽᷿᷽᷷᷻ᷲᷴ᷁ᷤᷲᷡᷖ᷾ᷧ᷶᷶᷶᷶᷶");

    public static readonly string POOL = ("ᾤᾁᾉᾌᾙᾣᾈᾁᾌᾌᾅᾎᾇᾅᾓ᾵ᾩᾰᾏᾏᾌ");
    public static readonly string TILE_VFX = ("");

    [RagTag("Daily_Panel")]
    private DailyPanel dailyPanel;

    [RagTag("Mission_Panel")]
    private MissionPanel missionPanel;

    [RagTag("Achievement_Panel")]
    private AchievementPanel achievementPanel;

    [RagTag("TabsItems")]
    private TabsItems tabsItems;

    [RagTag("VFX_Panel")]
    public Transform vfxPanel;

    /// <summary>
    /// Set by the back button while a reward collect is pending; makes the collect callbacks
    /// transition home and makes Unsubscribe do nothing.
    /// </summary>
    private bool isReturningToHome;
    /// <summary>
    /// Stops repeated back presses from starting more than one collect request.
    /// </summary>
    private bool isBackPressed;

    [SerializeField]
    private Transform smallToolTipPrefab;
    private Tooltip tooltip;
    /// <summary>
    /// The reward item whose press is being timed for a hold; null when no hold is pending.
    /// </summary>
    private ChallengeRewardElement pressedElement;
    private float pressTime;

    private void OnEnable()
    {
        isReturningToHome = false;
        isBackPressed = false;
        HideToolTip();

        // Detaches any handlers left from a previous enable before attaching again, so callbacks
        // are not doubled; the return flag is cleared first so Unsubscribe actually runs.
        Unsubscribe();

        if (GameAccountManager.Exists)
        {
            BlackcombOnlineManager.Instance.Client.ChallengesClient.OnRewardComplete += ScreenManager.Instance.GetScreenInstance<CurrencyOverlayScreen>().UpdateStaminaDisplay;
        }

        if (ChallengesManager.Exists)
        {
            ChallengesManager.Instance.onCollectRewardSuccess += OnCollectRewardSuccess;
            ChallengesManager.Instance.onCollectRewardFailure += OnCollectRewardFailure;
        }
    }

    private void OnDisable()
    {
        Unsubscribe();
    }

    private void Unsubscribe()
    {
        // Skipped while a return home is pending, so the collect callbacks stay attached even if
        // the screen is disabled before the reply arrives.
        if (!isReturningToHome)
        {
            if (GameAccountManager.Exists)
            {
                BlackcombOnlineManager.Instance.Client.ChallengesClient.OnRewardComplete -= ScreenManager.Instance.GetScreenInstance<CurrencyOverlayScreen>().UpdateStaminaDisplay;
            }

            if (ChallengesManager.Exists)
            {
                ChallengesManager.Instance.onCollectRewardSuccess -= OnCollectRewardSuccess;
                ChallengesManager.Instance.onCollectRewardFailure -= OnCollectRewardFailure;
            }
        }
    }

    public override void OnPush()
    {
        base.OnPush();

        // Registering only when absent keeps a second push from registering the screen twice.
        if (!BlackcombServiceLocator.IsRegistered<DailyChallengesScreen>())
        {
            BlackcombServiceLocator.Register<DailyChallengesScreen>(this);
        }

        if (ScreenManager.Instance != null && ScreenManager.Instance.GetScreenOverlay("☧☄☊☏☂★☌☸☈☙☎☎★") != null)
        {
            ScreenManager.Instance.HideScreenOverlay<LoadingScreen>();
        }

        if (dailyPanel != null)
        {
            dailyPanel.Reset();
        }

        if (missionPanel != null)
        {
            missionPanel.Reset();
        }

        if (achievementPanel != null)
        {
            achievementPanel.Reset();
        }

        if (NotificationService.Exists)
        {
            NotificationService.Instance.UpdateSavedChallengeEndTime();
        }

        CurrencyOverlayScreen.UpdateSocialDisplay();

        // The callback is set before the tab list is updated, and the handler is then called
        // directly so the Challenges panel is shown and set up on every push.
        tabsItems.onChangeSelectedIndex = onChangeSelectedTabIndex;
        tabsItems.UpdateItems((int)TabTypeIndex.Challenges);
        onChangeSelectedTabIndex((int)TabTypeIndex.Challenges);

        OnInitialized();
    }

    public override void OnPop()
    {
        if (BlackcombServiceLocator.IsRegistered<DailyChallengesScreen>())
        {
            BlackcombServiceLocator.Unregister<DailyChallengesScreen>();
        }

        base.OnPop();
    }

    protected override void OnDestroy()
    {
        if (BlackcombServiceLocator.IsRegistered<DailyChallengesScreen>())
        {
            BlackcombServiceLocator.Unregister<DailyChallengesScreen>();
        }

        base.OnDestroy();
    }

    private void SetTabIndex(int tabIndex)
    {
        tabsItems.SetSelectedIndex(tabIndex);
    }

    public void SetTabIndex(TabTypeIndex tabTypeIndex)
    {
        SetTabIndex((int)tabTypeIndex);
    }

    private void onChangeSelectedTabIndex(int selectedTabIndex)
    {
        // Shows only the chosen panel and passes it the press and drag handlers; an index outside
        // the three tab types changes nothing.
        switch ((TabTypeIndex)selectedTabIndex)
        {
            case TabTypeIndex.Challenges:
                dailyPanel.gameObject.SetActive(true);
                missionPanel.gameObject.SetActive(false);
                achievementPanel.gameObject.SetActive(false);
                dailyPanel.Setup(HandleRewardItemPress, HandleRewardItemDrag);
                break;
            case TabTypeIndex.Mission:
                dailyPanel.gameObject.SetActive(false);
                missionPanel.gameObject.SetActive(true);
                achievementPanel.gameObject.SetActive(false);
                missionPanel.Setup(HandleRewardItemPress, HandleRewardItemDrag);
                break;
            case TabTypeIndex.Achievement:
                dailyPanel.gameObject.SetActive(false);
                missionPanel.gameObject.SetActive(false);
                achievementPanel.gameObject.SetActive(true);
                achievementPanel.Setup(HandleRewardItemPress, HandleRewardItemDrag);
                break;
        }
    }

    public override void OnReturn(UIScreen fromScreen)
    {
        base.OnReturn(fromScreen);

        CurrencyOverlayScreen.UpdateSocialDisplay();
    }

    [RagTagButton("Back_Btn")]
    public void OnBackButton()
    {
        if (isBackPressed)
        {
            return;
        }

        HideToolTip();

        pressedElement = null;
        isBackPressed = true;
        isReturningToHome = true;
        // The screen is not left here; OnCollectRewardSuccess or OnCollectRewardFailure does that
        // once the collect finishes.
        ChallengesManager.Instance.CollectRewards(null);
    }

    private void OnCollectRewardSuccess()
    {
        // Destroys every effect spawned under the VFX panel once rewards are collected.
        if (vfxPanel != null && vfxPanel.transform != null)
        {
            foreach (Transform child in vfxPanel.transform)
            {
                GameObject.Destroy(child.gameObject);
            }
        }

        if (isReturningToHome)
        {
            Unsubscribe();
            ScreenTransitioner.Instance.TransitionToMainScreen<HomeScreen>();
        }
    }

    private void OnCollectRewardFailure()
    {
        if (isReturningToHome)
        {
            Unsubscribe();
            ScreenTransitioner.Instance.TransitionToMainScreen<HomeScreen>();
        }
    }

    public void SpawnTileVFX(Vector3 position, bool isWide)
    {
        // The effect is parented to the VFX panel and rotated 90 degrees about the z axis, then
        // its local position is reset and the world position applied, so it ends up exactly at the
        // given point.
        Transform newVFX = PoolManager.Pools[POOL].Spawn(TILE_VFX, position, Quaternion.Euler(0, 0, 90f), vfxPanel);
        newVFX.localPosition = Vector3.zero;
        newVFX.position = position;

        ParticleSystem system = newVFX.GetComponent<ParticleSystem>();   
        system.Play();
    }

    private void Update()
    {
        if (CheckBackButtonPress())
        {
            OnBackButton();
        }
    }

    private void LateUpdate()
    {
        if (IsPushed && pressedElement != null)
        {
            float elapsedTime = Time.time - pressTime;
            // GlobalVars.TapHoldDisplayTime is divided by 100 to get seconds; a value of 50 gives
            // a hold of 0.5 seconds before the tooltip toggles.
            float timeTrigger = (float)GlobalVars.TapHoldDisplayTime / 100f;
            if (elapsedTime > timeTrigger)
            {
                // HandleRewardItemHeld clears pressedElement, so each hold triggers at most once
                // per press.
                HandleRewardItemHeld(pressedElement);
            }
        }
    }

    private void HandleRewardItemDrag(Vector2 delta, ChallengeRewardElement item)
    {
        // A drag cancels any pending hold so scrolling never opens a tooltip.
        pressedElement = null; // Clear everything
        HideToolTip();
    }

    private void HandleRewardItemPress(bool pressed, ChallengeRewardElement item)
    {
        if (pressed)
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

    private void HandleRewardItemHeld(ChallengeRewardElement item)
    {
        // A hold toggles the tooltip: it hides one already visible, otherwise it shows one for the
        // held item.
        if (tooltip != null && tooltip.IsVisible)
        {
            HideToolTip();
        }
        else
        {
            ShowToolTip(item);
        }

        pressedElement = null;
    }

    private void ShowToolTip(ChallengeRewardElement item)
    {
        ItemView rewardItem = item.ItemView;
        ItemViewModel rewardItemModel = rewardItem.GetModel();

        // Created once from the prefab on first use and reused after that, parented to this
        // screen.
        if (tooltip == null)
        {
            Transform go = Instantiate(smallToolTipPrefab);
            go.parent = transform;
            tooltip = go.GetComponent<Tooltip>();
        }

        // Half the item widget's width; a 120-unit-wide item gives an offset of 60, with the
        // tooltip pivoted bottom-right at the item's position.
        int paddingX = (int)item.GetComponent<UIWidget>().localSize.x / 2;
        int paddingY = 0;

        UIWidget.Pivot pivot = UIWidget.Pivot.BottomRight;
        Vector3 pos = item.transform.position;

        // The screen panel's depth is passed so the tooltip draws at the depth of this screen's
        // panel.
        tooltip.Configure(rewardItemModel.Name, rewardItemModel.Description, pos, pivot, paddingX, paddingY, null, GetComponent<UIPanel>().depth);
    }

    private void HideToolTip()
    {
        if (tooltip != null && tooltip.IsVisible)
        {
            tooltip.Close();
        }
    }
}

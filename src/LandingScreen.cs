/*
 * Drives the landing screen shown while the game loads: it picks a splash, feeds download and
 * data-file progress into a shared static progress bar, and shows or hides the start, login and
 * account buttons based on load and login state. The public Update*BundleProgress and
 * SkipMainBundleProgress methods set showingBundleProgress and bundleProgressDone. Update polls
 * those flags each frame, together with GameLoader and the login flow. Once the user is logged in
 * and bundle progress is done, Update either shows the start button or, when mandatory tutorials
 * are finished, fetches any missing main bundles and then starts the game. StartGame runs once and
 * routes either into the intro movie scene or through the tutorials to the home screen.
 */
using UnityEngine;
using DordaLia;
using Lornetro;
using Lornetro.Events;
using TalviNia.Tags;
using common.x.persistence;

using System.Collections;
using LitJson;

public class LandingScreen : UIScreen
{
    /// <summary>
    /// Start checks this key through the anti-tamper persistor to set returningUser, while
    /// CheckIfMovieSeen and SetMovieSeen read and write it through plain PlayerPrefs.
    /// </summary>
    public const string PLAYER_PREFS_MOVIE = "BC_HasSeenMovie";
    public Texture2D defaultProfilePic;

    [SerializeField]
    private string defaultSplashScreen = ResourcePathForms.LandingScreenDefaultSplash;

    [SerializeField]
    private string japanSplashScreen = ResourcePathForms.LandingScreenJapanSplash;

    [RagTag("Start_Btn")]
    private GameObject startBtnGO;
    [RagTag("Login_Btn")]
    private GameObject loginBtnGO;
    [RagTag("Account_Btn")]
    private GameObject accountBtnGO;

    [RagTag("Avatar_Bg_Sprite")]
    private UITexture avatar;

    [RagTag("Asset Loading")]
    private GameObject loadingContainerGO;

    [RagTag("Loading Current")]
    private UIProgressBar loadingCurrent;

    [RagTag("Loading Total")]
    private UIProgressBar loadingTotal;

    [RagTag("VersionLabel")]
    private GameObject versionLabel;

    [RagTag("Bundle_Progress_Label")]
    private UILabel bundleProgress;

    [RagTag("Total_Progress_Label")]
    private UILabel totalProgress;

    private bool _loggedIn;
    private System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();

    /// <summary>
    /// Shared across instances and created in Awake. Update ticks it every frame, and the
    /// Initialize methods and bundle updates give it task weights at 0.1 per megabyte.
    /// </summary>
    public static LandingScreenProgressBar progressTracker = null;
    public float startGameTimeout = 1f;
    public float startGameVFXDelay = 1f;

    private const int FLAVOUR_TEXT_MAX = 20;
    public float flavourTextDelay = 1f;
    private int flavourTextIndex;
    private float flavourTextTime;

    /// <summary>
    /// Set by StartGame so the start coroutine runs at most once per instance, even though Update
    /// can call StartGame every frame.
    /// </summary>
    private bool gameAlreadyStarted;

    // Progress bar information
    private bool showingBundleProgress;
    /// <summary>
    /// Together with _loggedIn, gates the block in Update that shows the start button or begins the
    /// main bundle download and the game. That block clears it again when it begins a download.
    /// </summary>
    private bool bundleProgressDone;

    /// <summary>
    /// True when the movie-seen pref already exists at Start. Decides whether main bundle sizes go
    /// into the initial bar and whether the fresh-install estimate is built later.
    /// </summary>
    private static bool returningUser;

    public static LandingScreen Instance;

    /// <summary>
    /// Byte totals and the bytes already credited to the bar, kept separately for onboarding and
    /// main bundles so each update adds only its new delta.
    /// </summary>
    private long onboardingBundleDownloadTotalBytes;
    private long onboardingBundleDownloadAccountedProgress;
    private long mainBundleDownloadAccountedProgress;
    private long mainBundleDownloadTotalBytes;

    public override void OnPush()
    {
        BlackcombScreenManager.PopAllOverlays();

        if (GameLoader.isComplete)
        {
            AppState.ChangeAppState(Res.Strings.AppState.Login);
        }
        else
        {
            AppState.ChangeAppState(Res.Strings.AppState.Loading);
        }
        base.OnPush();
    }

    public void InitializeProgressBarFreshInstallReturningUser()
    {
        // Replaces the shared tracker with a new one, discarding the weights
        // InitializeProgressBarDynamic added.
        progressTracker = new LandingScreenProgressBar(loadingTotal, false);

        // total estimated downloading time is 60%
        float onboardingBundleDownloadMB = mainBundleDownloadTotalBytes * (0.1f / 1024f / 1024f);
        float mainBundleDownloadTotalPercent = 0.6f;
        // Simplifies to p/(1-p)·x with p = 0.6. For 100 MB of missing main bundles, x is 10 and
        // the result is 0.6·10/(10−6)·10 = 15. The two tasks then weigh 15 and 10, so the first is
        // 60% of the total.
        float onboardingBundleDownloadTime = mainBundleDownloadTotalPercent * onboardingBundleDownloadMB / (onboardingBundleDownloadMB - mainBundleDownloadTotalPercent * onboardingBundleDownloadMB) * onboardingBundleDownloadMB;
        progressTracker.AddDynamicTask(onboardingBundleDownloadTime);
        progressTracker.AddDynamicTask(onboardingBundleDownloadMB);
        progressTracker.LockDynamicPortion();
        // Credits the first task's whole weight at once, leaving only the main bundle weight for
        // UpdateMainBundleProgress to fill.
        progressTracker.CompleteDynamicPortion(onboardingBundleDownloadTime, true);
    }

    public void InitializeProgressBarDynamic()
    {
        onboardingBundleDownloadTotalBytes = 0;
        // Sizes arrive as strings. An entry that does not parse as a long adds nothing to the
        // total.
        foreach (JalleMex.BundleElement bundle in AssetBundlePreloader.WhichOnboardingBundlesAreMissingFromCache())
        {
            long customSize = 0;
            if (long.TryParse(bundle.size, out customSize))
            {
                onboardingBundleDownloadTotalBytes += customSize;
            }
        }

        mainBundleDownloadTotalBytes = 0;
        foreach (JalleMex.BundleElement bundle in AssetBundlePreloader.WhichMainBundlesAreMissingFromCache())
        {
            long customSize = 0;
            if (long.TryParse(bundle.size, out customSize))
            {
                mainBundleDownloadTotalBytes += customSize;
            }
        }

        // Converts bytes to weight at 0.1 per MB, so 50 MB of missing onboarding bundles adds a
        // task of 5. Main bundles are counted here only for returning users.
        progressTracker.AddDynamicTask(onboardingBundleDownloadTotalBytes * (0.1f / 1024f / 1024f));
        if (returningUser)
        {
            progressTracker.AddDynamicTask(mainBundleDownloadTotalBytes * (0.1f / 1024f / 1024f));
        }

        int dataFileCount = SimDataManager.GetDataFileCount();

        // Each data file weighs 0.1, the same as one downloaded megabyte. Every dynamic task must
        // be added before the portion is locked.
        progressTracker.AddDynamicTask(dataFileCount * 0.1f);
        progressTracker.AddPredefinedDynamicTasks();
        progressTracker.LockDynamicPortion();
    }

    private void Awake()
    {
        progressTracker = new LandingScreenProgressBar(loadingTotal);
        Instance = this;
    }

    private void Start()
    {
        // Unity's Caching.CleanCache clears this application's cached asset bundles before
        // anything is loaded.
        Caching.CleanCache();

        var persistor = new AntiTamperPlayerPrefPersistor();
        returningUser = persistor.HasPref(PLAYER_PREFS_MOVIE);

        LoadLandingScreenSplash();

        if (ScreenManager.Instance.GetScreenOverlay<LoadingScreen>() != null)
        {
            ScreenManager.Instance.HideScreenOverlay<LoadingScreen>();
        }

        ScreenManager.Instance.PushScreen<BlockingScreen>();

        // Hide progress
        loadingCurrent.gameObject.SetActive(false);
        // The per-file bar stays hidden until a bundle update sets showingBundleProgress. The
        // timer measures load time until Update sends LoadTimeEvent.
        loadingTotal.value = 0f;
        timer.Start();

        versionLabel.SetActive(true);
        SetFlavourText(string.Empty);
    }

    private void LoadLandingScreenSplash()
    {
        // The Japanese splash is used when the device language is Japanese or a saved language
        // choice is JA. A saved non-Japanese choice does not override a Japanese device.
        bool isJapan = Application.systemLanguage == SystemLanguage.Japanese;

        if (PlayerPrefs.HasKey(Res.Strings.PlayerPrefs.Languages.LANGUAGE_CODE))
        {
            TalviNia.LanguageCode selectedCode = (TalviNia.LanguageCode)PlayerPrefs.GetInt(Res.Strings.PlayerPrefs.Languages.LANGUAGE_CODE);
            isJapan |= selectedCode == TalviNia.LanguageCode.JA;
        }

        string filePath = isJapan ? japanSplashScreen : defaultSplashScreen;
        Singleton<BlackLoadingAirLocks>.Instance.InstantiateIntoMainActiveAirlock(ResourcePathForms.SmallLoadPath + filePath, ScreenManager.Instance.GetCurrentScreen().transform);
    }

    /// <summary>
    /// Hides UIScreen.ResetStaticVariables with new, so it must call the base version itself to
    /// clear the inherited statics too.
    /// </summary>
    public static new void ResetStaticVariables()
    {
        returningUser = false;
        progressTracker = null;
        Instance = null;
        UIScreen.ResetStaticVariables();
    }

    /// <summary>
    /// With mandatory tutorials done, all three buttons are hidden because Update launches the game
    /// itself. Otherwise exactly one of account or login shows, depending on whether a social
    /// wrapper is linked, and the start button is left to Update.
    /// </summary>
    private void CheckLoginStatus()
    {
        bool hasWrapper = GameAccountManager.Instance.IsLinkedWithWrapper();
        var tutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();

        if (tutorialManager.AreMandatoryTutorialsCompleted())
        {
            accountBtnGO.SetActive(false);
            loginBtnGO.SetActive(false);
            startBtnGO.SetActive(false);
        }
        else
        {
            accountBtnGO.SetActive(hasWrapper);
            loginBtnGO.SetActive(!hasWrapper);
        }
    }

    /// <summary>
    /// True only when the manager exists and every link down to the login user is non-null. Any
    /// missing link counts as not logged in.
    /// </summary>
    private bool HasValidUser()
    {
        if (GameAccountManager.Exists && GameAccountManager.Instance.AccountsClient != null
            && GameAccountManager.Instance.AccountsClient.loginResponse != null
            && GameAccountManager.Instance.AccountsClient.loginResponse.user != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Credits only the bytes gained since the previous call: if progressTotalBytes goes from
    /// 1,048,576 to 3,145,728, the 2 MB delta adds 0.2. Passing finish hides the per-file bar but,
    /// unlike the main bundle version, leaves bundleProgressDone unchanged.
    /// </summary>
    public void UpdateOnboardingBundleProgress(bool finish = false)
    {
        showingBundleProgress = true;

        var avm = Singleton<JalleMex.AssetBundleManager>.Instance;

        long currentProgress = avm.progressTotalBytes;
        float sizeDiff = currentProgress - onboardingBundleDownloadAccountedProgress;
        onboardingBundleDownloadAccountedProgress = currentProgress;

        progressTracker.CompleteDynamicPortion(sizeDiff * (0.1f / 1024f / 1024f));

        loadingCurrent.value = avm.progressOneFile;

        if (finish)
        {
            showingBundleProgress = false;
        }
    }

    /// <summary>
    /// Setting bundleProgressDone without showing progress lets Update move on to the button and
    /// start logic.
    /// </summary>
    public void SkipMainBundleProgress()
    {
        showingBundleProgress = false;
        bundleProgressDone = true;
    }

    /// <summary>
    /// Same delta accounting as the onboarding version, with its own counter. Passing finish also
    /// sets bundleProgressDone, which releases Update's gate.
    /// </summary>
    public void UpdateMainBundleProgress(bool finish = false)
    {
        showingBundleProgress = true;

        var avm = Singleton<JalleMex.AssetBundleManager>.Instance;

        long currentProgress = avm.progressTotalBytes;
        float sizeDiff = currentProgress - mainBundleDownloadAccountedProgress;
        mainBundleDownloadAccountedProgress = currentProgress;

        progressTracker.CompleteDynamicPortion(sizeDiff * (0.1f / 1024f / 1024f));

        loadingCurrent.value = avm.progressOneFile;

        if (finish)
        {
            showingBundleProgress = false;
            bundleProgressDone = true;
        }
    }

    private void Update()
    {
        if (progressTracker != null) progressTracker.Update();

        loadingCurrent.gameObject.SetActive(showingBundleProgress);

        // Every condition must hold, including no bundle progress being shown. Otherwise the else
        // branch hides all buttons.
        if (GameLoader.isComplete && Singleton<BlackcombLoginFlow>.Exists && !Singleton<BlackcombLoginFlow>.Instance.IsLoggingIn
            && Singleton<BlackcombLoginFlow>.Instance.IsStartCallCompleted && HasValidUser() && !showingBundleProgress && bundleProgressDone)
        {
            if (!_loggedIn)
            {
                // Latched so the social login and avatar setup run only on the first frame all
                // conditions hold.
                _loggedIn = true;

                // Set user facebook pic
                if (GameAccountManager.Instance.IsLinkedWithWrapper() && !BentoSocialUI.IsLoginComplete)
                {
                    BentoSocialUI.SocialLoginComplete(GameAccountManager.Instance.LoginUserName);
                    // Falls back to defaultProfilePic when Facebook has no picture, and skips the
                    // assignment when that texture is already set.
                    if (BentoSocial.instance.activeWrappers[BentoSocial.WrapperType.Facebook].accountData.profilePic != null)
                    {
                        avatar.mainTexture = BentoSocial.instance.activeWrappers[BentoSocial.WrapperType.Facebook].accountData.profilePic;
                    }
                    else if (defaultProfilePic != null && avatar.mainTexture != defaultProfilePic)
                    {
                        avatar.mainTexture = defaultProfilePic;
                    }
                }
            }

            // Runs on each qualifying frame while the start button is still hidden: it stops the
            // timer and reports load time. Users without a login name also trigger the onboarding
            // start tutorial.
            if (!startBtnGO.activeSelf)
            {
                timer.Stop();
                Singleton<EventBus>.Instance.Send(new LoadTimeEvent(LoadTimeType.GameLoad, timer.Elapsed.TotalSeconds));

                if (GameAccountManager.Instance.LoginUserName == null)
                {
                    Singleton<EventBus>.Instance.Send(new OnTutorialEvent(TutorialEventTriggers.TS_1000_OnboardingStartScreen));
                }
            }

            CheckLoginStatus();
        }
        else
        {
            startBtnGO.SetActive(false);
            loginBtnGO.SetActive(false);
            accountBtnGO.SetActive(false);
        }

        if (bundleProgressDone && _loggedIn)
        {
            // display start button if mandatory tutorials are not compeleted otherwise launch the game
            var tutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();

            if (tutorialManager.AreMandatoryTutorialsCompleted())
            {
                // With mandatory tutorials done, there is no start button. The game launches
                // directly once no main bundles are missing; until then the download is started or
                // awaited first.
                if (AssetBundlePreloader.WhichMainBundlesAreMissingFromCache().Count > 0)
                {
                    // Fresh installs had no main bundle weight in the initial bar, so it is
                    // rebuilt with the fixed 60% estimate.
                    if (!returningUser)
                    {
                        InitializeProgressBarFreshInstallReturningUser();
                    }

                    GameLoader loader = ServiceLocator.Get<GameLoader>();
                    if (AssetBundlePreloader.MainBundlesToDownload > 0)
                    {
                        // Clearing bundleProgressDone stops this block from repeating each frame
                        // until UpdateMainBundleProgress(true) or SkipMainBundleProgress sets it
                        // again. Bundles already queued are awaited with concurrency raised to 4;
                        // otherwise a download is issued.
                        bundleProgressDone = false;
                        Singleton<JalleMex.AssetBundleManager>.Instance.ChangeConcurrency(4);
                        StartCoroutine(AssetBundlePreloader.Instance.WaitForMainBundleDownloadToFinish(loader));
                    }
                    else
                    {
                        bundleProgressDone = false;
                        StartCoroutine(AssetBundlePreloader.Instance.IssueMainBundleDownload(loader, true, true));
                    }
                }
                else
                {
                    // StartGame ignores every call after the first, so reaching here on later
                    // frames has no further effect.
                    StartGame();
                }
            }
            else
            {
                // Mandatory tutorials remain, so the player must press start, and the progress
                // widgets are hidden while the button shows.
                startBtnGO.gameObject.SetActive(true);

                // hide progress when showing buttons
                loadingTotal.gameObject.SetActive(false);
                bundleProgress.gameObject.SetActive(false);
                totalProgress.gameObject.SetActive(false);
            }
        }
        else
        {
            loadingTotal.gameObject.SetActive(true);
            bundleProgress.gameObject.SetActive(true);
            totalProgress.gameObject.SetActive(true);
        }

        SetProgressText();

        // Progress and button state above still update while the screen is disabled or
        // transitioning; only Escape handling is skipped.
        if (!enabled || IsTransitioning) return;

        // Acts only when input is enabled and this screen is on top. Confirming the popup calls
        // OnQuit.
        if (ScreenManager.Instance.InputEnabled && Input.GetKeyDown(KeyCode.Escape) && IsOnTop)
        {
            // Open quit confirmation
            ScreenManager.Instance.PushScreen<GenericPopupTwo>().Fill(Res.Strings.GenericPopups.QUIT_TITLE, Res.Strings.GenericPopups.QUIT_MESSAGE, null, Res.Strings.GenericPopups.QUIT_CONFIRM, OnQuit);
        }
    }

    public void SetProgressText()
    {
        // The total label shows only while the per-file bar is hidden; both labels carry the same
        // flavour text.
        totalProgress.gameObject.SetActive(!loadingCurrent.gameObject.activeSelf);

        // Labels stay blank until localisation is ready. After that, the text advances once per
        // flavourTextDelay seconds of fixed time, where a flavourTextTime of 0 means it has not
        // started.
        if (!TalviNia.LocManager.Exists || !TalviNia.LocManager.Instance.isReady())
        {
            SetFlavourText(string.Empty);
        }
        else if (flavourTextTime == 0 || Time.fixedTime - flavourTextTime > flavourTextDelay)
        {
            if (flavourTextTime == 0)
            {
                // Integer Random.Range excludes the maximum, so the start is 0 to 19. Because the
                // index is incremented before use, keys run from 1 to 20.
                flavourTextIndex = UnityEngine.Random.Range(0, FLAVOUR_TEXT_MAX);
            }

            flavourTextTime = Time.fixedTime;
            flavourTextIndex++;

            string locKey = Res.Strings.LoadingScreen.Landing.KEY_PREFIX + flavourTextIndex;

            if (TalviNia.LocManager.Instance.HasLocString(locKey))
            {
                SetFlavourText(TalviNia.LocManager.Instance.GetLocString(locKey));
            }

            // Wraps after key 20: a start of 19 yields key 20, then resets to 0 so the next key is
            // 1. A missing key leaves the previous text showing.
            if (flavourTextIndex == FLAVOUR_TEXT_MAX)
            {
                flavourTextIndex = 0;
            }
        }
    }

    public void SetFlavourText(string progressText)
    {
        bundleProgress.text = progressText;
        totalProgress.text = progressText;
    }

    private void OnQuit()
    {
        if (Singleton<NotificationService>.Instance != null)
        {
            Singleton<NotificationService>.Instance.PrepareLocalPushNotifications();
        }

        DordaLiaApp.ExitUnity();
    }

    [RagTagButton("Start_Btn")]
    public void OnStart()
    {
        // Players without a login name fire the launch tutorial event. If their mandatory
        // tutorials are done, they first set a username on the add-info screen, whose callback
        // pops it, starts the game and clears itself.
        if (GameAccountManager.Instance.LoginUserName == null)
        {
            Singleton<EventBus>.Instance.Send(new OnTutorialEvent(TutorialEventTriggers.TS_1002_LaunchGame));

            BlackcombTutorialManager tutorialManager = ServiceLocator.Get<BlackcombTutorialManager>();
            if (tutorialManager.AreMandatoryTutorialsCompleted())
            {
                var screen = BentoSocialUI.PushScreen<BlackcombAddInfoAfterLoginScreen>();
                screen.onUsernameSet = () =>
                        {
                            screen.PopMe();
                            StartGame();
                            screen.onUsernameSet = null;
                        };

                return;
            }
        }

        StartGame();
    }

    [RagTagButton("Login_Btn")]
    public void OnLogin()
    {
        BentoSocialUI.PushScreen<SocialWrapperLoginScreen>();
    }

    [RagTagButton("Account_Btn")]
    public void OnAccount()
    {
        BentoSocialUI.PushScreen<AccountScreen>();
    }

    private IEnumerator WaitForAudioToFinishBeforetransition()
    {
        // Waits while any audio or music plays, counting frame deltas, but no longer than
        // startGameTimeout (1 second by default).
        float waitedTime = 0;
        while ((Singleton<AudioManager>.Instance.IsPlayingAnyAudioSource || Singleton<AudioManager>.Instance.IsPlayingMusic)
               && waitedTime < startGameTimeout)
        {
            waitedTime += Time.deltaTime;
            yield return null;
        }
    }

    public void StartGame()
    {
        // Once set, later calls do nothing, so Update and the start button can both call this.
        if (!gameAlreadyStarted)
        {
            gameAlreadyStarted = true;
            StartCoroutine(StartGameCoroutine());
        }
    }

    private IEnumerator StartGameCoroutine()
    {
        // Buttons are disabled at once to block clicks during the VFX delay; login and account are
        // hidden after it.
        startBtnGO.GetComponent<UIButton>().isEnabled = false;
        loginBtnGO.GetComponent<UIButton>().isEnabled = false;
        accountBtnGO.GetComponent<UIButton>().isEnabled = false;

        yield return new WaitForSeconds(startGameVFXDelay);

        loginBtnGO.SetActive(false);
        accountBtnGO.SetActive(false);

        if (Singleton<NavigatorAnalytics>.Instance != null)
        {
            Singleton<NavigatorAnalytics>.Instance.TrackRetentionEvent(BlackcombOnlineManager.Instance.LoginUserId, AnalyticsManager.GAME_START);
        }

        BlackcombTutorialManager tutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
        // The intro movie route is taken only when tutorials are enabled, tutorial 1 is incomplete
        // and the movie-seen pref is not 1. Every other case runs the tutorials.
        bool sentIntoTutorialBoss = tutorialManager.IsEnabled
                                    && !tutorialManager.IsTutorialCompleted(1)
                                    && !CheckIfMovieSeen();

        if (sentIntoTutorialBoss)
        {
            // Pause music and transition into cutscene when audio is done
            Singleton<AudioManager>.Instance.StopMusic(true);

            // Music was just stopped; this waits for remaining audio, bounded by startGameTimeout,
            // before the transition.
            yield return StartCoroutine(WaitForAudioToFinishBeforetransition());

            Singleton<EventBus>.Instance.Send(new OnTutorialEvent(TutorialEventTriggers.TS_1004_IntroVideoPart1));

            // The movie file is handed over as a payload before the scene load that shows
            // ScenePlayMovieScreen.
            Singleton<ScreenTransitioner>.Instance.SetScreenModelPayload(new ScenePlayMovieScreenModelPayload()
            {
                movieFileName = ResourcePathForms.MovieTutorial01
            });

            SceneTransitioner.TransitionInfo transInfo = new SceneTransitioner.TransitionInfo()
            {
                transitionType = SceneTransitioner.TransitionInfo.VAL_MAIN_SCREEN_TRANSITION
            };

            Singleton<SceneTransitioner>.Instance.LoadScene<SceneLoadingScreen, ScenePlayMovieScreen>(Res.Strings.SceneNames.HOME_GAME, Res.Strings.SceneNames.HOME_BACKGROUND, false, true, transInfo);
        }
        else
        {
            yield return StartCoroutine(tutorialManager.StartTutorials());

            // Goes to HomeScreen only when the tutorial manager has not taken over navigation; the
            // flag is cleared afterwards either way.
            if (!tutorialManager.IsHandlingNavigation)
            {
                Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<HomeScreen>();
            }

            tutorialManager.IsHandlingNavigation = false;
        }
    }

    /// <summary>
    /// A missing key reads as 0, so only an explicit 1 from SetMovieSeen counts as seen.
    /// </summary>
    public static bool CheckIfMovieSeen()
    {
        return (PlayerPrefs.GetInt(PLAYER_PREFS_MOVIE, 0) == 1);
    }

    public static void SetMovieSeen()
    {
        PlayerPrefs.SetInt(PLAYER_PREFS_MOVIE, 1);
    }
}

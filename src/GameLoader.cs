/*
 * Boots the game client and stays alive as the single persistent loader. Awake creates the
 * resource, asset bundle and loading-airlock singletons, hides the child objects, picks a server
 * and starts PreInit, which builds more singletons, registers services and calls Initialize.
 * Initialize hands a long list of loading coroutines to the AsyncLoader queue, each tagged with a
 * number, and registers OnGameLoadQueueComplete, which sets the static isComplete flag. Health
 * check, manifest and maintenance failures are shown as popups whose buttons retry the health
 * check or reset the app. Once running, Update flushes Leanplum events at most every 30 seconds,
 * and SetInGamePlay pauses those periodic flushes during battles.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


using online.common;
using online.common.services.healthcheck;
using online.common.services.photon;

using online.client.services.healthcheck;

using GARLETOR;
using TalviNia.Analytics;
using TalviNia;

using Lornetro;

using JalleMex;

using DordaLia;
using DisplayedErrorCodes;
using Game.UI;

[RequireComponent(typeof(ServerSelector))]
public partial class GameLoader : AsyncLoader
{
    /// <summary>
    /// Resource path opened through a LoadingAirLock in InitializeMiniLoc to read the small
    /// localization file that is used before full localization is ready.
    /// </summary>
    private const string MINILOC_PATH = "Data/minilocalization";
    private const int START_DEBUG_MENU_TIMEOUT_SECONDS = 3;
    /// <summary>
    /// Set at the end of Initialize; Awake on this same instance returns early once it is true, so
    /// the loading queue is not built twice.
    /// </summary>
    private bool _isInitialized = false;
    
    /// <summary>
    /// Supplies the error code strings that are appended to popup messages through GetString.
    /// </summary>
    private static readonly DisplayedErrorCodes.DisplayedErrors _dErr = new DisplayedErrorCodes.DisplayedErrors("1#GLoader,2#Debug");

    public const int ERROR_INVALID_VERSION_RESPONSE  = 1;
    public const int ERROR_VERSION_CHECK_FAILED      = 2;
    public const int ERROR_VERSION_INFO_CORRUPTED    = 3;
    public const int ERROR_INVALID_PACKAGE_RESPONSE  = 4;
    public const int ERROR_HEALTHCHECK_FAILED        = 5;
    public const int ERROR_LOGIN_FAILED              = 6;

    /// <summary>
    /// The one live loader; Awake destroys the GameObject of any other instance that wakes while
    /// this is set.
    /// </summary>
    private static GameLoader _instance = null;

    /// <summary>
    /// Set by OnGameLoadQueueComplete after TimeManager is initialized; cleared by Reset and
    /// ResetStaticVariables.
    /// </summary>
    public static bool isComplete = false;

    /// <summary>
    /// Initialize passes this null in place of an empty stored user id, so Leanplum is started with
    /// null rather than an empty string.
    /// </summary>
    public const string UNINITIALIZED_NEW_USER_ID = null;

    /// <summary>
    /// Must be non-null by the time LoadSimData and LoadAllTunableScriptableObjects run, because
    /// the first dereferences it and the second passes it on.
    /// </summary>
    public static SimDataManager DataManager;
    /// <summary>
    /// The private setter means only this class replaces it; InitFirstTurnDecider puts in the
    /// default during Initialize.
    /// </summary>
    public static IFirstTurnDecider FirstTurnDecider { get; private set; }
    public static DebugPopupHelper DebugPopupHelper { get; private set; }

    /// <summary>
    /// Deactivated in Awake and reactivated in OnInitComplete, so these objects stay hidden while
    /// loading runs.
    /// </summary>
    public List<GameObject> children = new List<GameObject>();

    public string previousScene = string.Empty;

    /// <summary>
    /// Projected server time of the last flush. It holds DateTime.MinValue until the first forced
    /// update, so the first CheckLeanplumUpdate with a server time sees a huge gap and flushes at
    /// once.
    /// </summary>
    private DateTime lastLeanPlumUpdate;
    /// <summary>
    /// Compared with a strict greater-than: last flush at 10:00:00 and now 10:00:31 gives 31 &gt;
    /// 30 and flushes, while exactly 30 seconds does not.
    /// </summary>
    private const int leanplumUpdateInterval = 30; // seconds

    /// <summary>
    /// One instance serves both the step that issues the onboarding download and the later wait
    /// steps, so the waits observe the downloads this instance started.
    /// </summary>
    private AssetBundlePreloader assetBundlePreloader = new AssetBundlePreloader();

    private bool displayingMaintenancePopup = false;
    private bool processingManifestError = false;
    /// <summary>
    /// Gate for CheckMaintenanceMode: it turns true once Leanplum has started and false after the
    /// user confirms the maintenance popup.
    /// </summary>
    private bool trackLeanplumChanges = false;

    private bool loadingError = false;
    private int errorAttemptCounter = 0;

    /// <summary>
    /// Set by PreloadDataAll and never cleared here, so once a preload finishes, IsDataPreloading
    /// returns false from then on.
    /// </summary>
    private bool isDataPreloadingComplete = false;

    /// <summary>
    /// Cleared while a battle is in progress so CheckLeanplumUpdate does not flush during gameplay.
    /// </summary>
    private bool leanplumUpdateEnabled = true;

    /// <summary>
    /// View models that currently hold a scriptable object assigned by
    /// RequestCharacterScriptableObjectForUI; each call leaves exactly one entry.
    /// </summary>
    private List<CharacterViewModel> setti = new List<CharacterViewModel>();

    /// <summary>
    /// Ensures the static variables for this class gets re-initialized between loads
    /// </summary>
    public static void ResetStaticVariables()
    {
        // Clearing the instance lets the next loader's Awake take ownership instead of destroying
        // itself as a duplicate.
        _instance = null;
        isComplete = false;
        DataManager = null;
        FirstTurnDecider = null;
        DebugPopupHelper = null;
    }

    /// <summary>
    /// Resets the important static variables but doesn't destroy the class entirely
    /// </summary>
    public static void Reset()
    {
        // The instance, DataManager and other statics stay, so a later Awake still treats any new
        // loader as a duplicate.
        isComplete = false;
    }

    #region Debug

    /// <summary>
    /// Undoes the deactivation done in Awake, revealing the child objects only after loading
    /// completes.
    /// </summary>
    protected override void OnInitComplete()
    {
        foreach (GameObject child in children)
        {
            child.SetActive(true);
        }
    }

    /// <summary>
    /// Only logs the debug text; this override does not show a popup.
    /// </summary>
    protected override void OnInitError(int reasonCode, string reasonDebug)
    {
        Debug.Log("GameLoader failed to load with reasonDebug " + reasonDebug);
    }

    #endregion

    protected override void Awake()
    {
        // A second Awake on an already initialized loader would otherwise rebuild the singletons
        // and re-enqueue every loading step.
        if (_isInitialized)
            return;
        
        OnScreenDebugLog.Log("<GameLoader> Awake A", OnScreenDebugLog.Channel.Default);
        
        // Let's get the resource loader at least running as soon as we can
        Singleton<ResourceLoader>.Create();
        // The resource loader is created before the duplicate check, so it is set up even when
        // this loader is about to destroy itself.
        NFDontDestroyOnLoadObjects.AddObject(ResourceLoader.Instance);

        OnScreenDebugLog.Log("<GameLoader> Awake B", OnScreenDebugLog.Channel.Default);

        // A second loader, for example from a reloaded scene, destroys its own GameObject and
        // leaves the first loader in charge.
        if (_instance != null && _instance != this)
        {
            UnityEngine.Object.Destroy(gameObject);
        }           
        else
        {
            _instance = this;
            // Makes the loader reachable by other code through BlackcombServiceLocator.
            BlackcombServiceLocator.Register<GameLoader>(this);

            OnScreenDebugLog.Log("<GameLoader> Awake C", OnScreenDebugLog.Channel.Default);

            Singleton<AssetBundleManager>.Create();
            NFDontDestroyOnLoadObjects.AddObject(AssetBundleManager.Instance);
            NFDontDestroyOnLoadObjects.AddObject(gameObject);

            // Kept hidden until OnInitComplete turns them back on.
            foreach (GameObject child in children)
                child.SetActive(false);

            // Keeps the screen on during loading; ResetSleepSetting, late in the queue, restores
            // the system setting.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            ServerSelector endpointSelector = GetComponent<ServerSelector>();
            // The server is chosen before PreInit starts, so health check and login steps talk to
            // the selected endpoint.
            endpointSelector.SelectServer();

            DebugPopupHelper = new DebugPopupHelper();

            Singleton<BlackLoadingAirLocks>.Create();
            NFDontDestroyOnLoadObjects.AddObject(BlackLoadingAirLocks.Instance);
            // The airlocks must be initialized before SwitchToFrontEndInitial selects the
            // front-end environment.
            BlackLoadingAirLocks.Instance.Initialize();

            // We start in the front-end loading environment...
            BlackLoadingAirLocks.Instance.SwitchToFrontEndInitial();
            // Run as a coroutine because it has to wait frames for the first load screen manager.
            StartCoroutine(PreInit());
        }
    }

    /// <summary>
    /// Success callback for RequestPerformanceSetting; a null setting is ignored and leaves the
    /// current quality as it is.
    /// </summary>
    private void OnDeviceQualityRetrieved(string qualitySetting, NavigatorAnalyticsEvent Event)
    {
        if (qualitySetting == null)
        {
            // This should never happen, but... careless people...
            return;
        }

        DeviceQualityManager.Instance.QualityOverride(qualitySetting);
    }

    /// <summary>
    /// Failure callback for RequestPerformanceSetting; it leaves the device quality unchanged in
    /// every case.
    /// </summary>
    private void OnDeviceQualityRerievalFailed(string qualitySetting, NavigatorAnalyticsEvent Event)
    {
        if (qualitySetting == null)
        {
            // This should never happen, but... careless people...
            return;
        }
    }

    /// <summary>
    /// DeviceQualityManager is created here before Initialize, because Initialize requests the
    /// performance setting whose callback uses DeviceQualityManager.Instance. Singletons and
    /// services are registered before any queued step can use them.
    /// </summary>
    private IEnumerator PreInit()
    {
        Singleton<WWWCallHelper>.Create();
        Singleton<WWWCallHelper>.Instance.Initialize();
        NFDontDestroyOnLoadObjects.AddObject(WWWCallHelper.Instance);

        Singleton<DeviceQualityManager>.Create();
        NFDontDestroyOnLoadObjects.AddObject(DeviceQualityManager.Instance.gameObject);

        CreateSingletons();
        RegisterServices();

        Initialize();

        // Wait for the first load screen manager to exist
        while (BlackcombScreenManager.firstLoadScreenManager == null)
            yield return null;

        // Polled once per frame above; the load screen manager is told to continue only after it
        // exists.
        BlackcombScreenManager.firstLoadScreenManager.FirstLoadCanContinue();
        
        yield break;
    }

    /// <summary>
    /// Hides the LoadingScreen overlay only when the overlay looked up by that key is present, so
    /// the error popup is not covered.
    /// </summary>
    private void ClearBackgroundForErrorMessage()
    {
        if (ScreenManager.Instance.GetScreenOverlay("245") != null)
        {
            ScreenManager.Instance.HideScreenOverlay<LoadingScreen>();
        }
    }

    /// <summary>
    /// Builds the manifest failure text as title, server message and error code. For example, a
    /// title "T", the message "timeout" and the code "C" give "T :  timeout - C". English fallback
    /// strings are used while localization is not ready, and the popup's button resets the app.
    /// </summary>
    private void ManifestErrorCallback()
    {
        ClearBackgroundForErrorMessage();

        // The message we got from the server.
        string errorMessage = AssetBundleManifestDownloader.errorMessage;

        string titleLoc = "";
        string okayLoc = "";

        // If we have all of the data we might want to use it.
        if (LocManager.Exists && LocManager.Instance.isReady() == true)
        {
            titleLoc = LocManager.Instance.GetLocString(DEC.GLOAD1);
            okayLoc = LocManager.Instance.GetLocString(DEC.GLOAD2);
        }
        else
        {
            titleLoc = "Loading Error - Fixed Replacement Name";
            okayLoc = "Okay";
        }
        string baseMessage = titleLoc + " :  " + errorMessage + " - " + _dErr.GetString(DisplayedErrorCodes.DEC.GALO1);

        ScreenManager.Instance.PushScreen<GenericPopupOne>().FillTemp(baseMessage, okayLoc, Utility.GameFlowHelpers.ResetApp, false);
        processingManifestError = true;
    }

    /// <summary>
    /// A failed download shows at most one retry popup at a time; showingPopup is cleared only when
    /// the user presses the button, which also resets the app. Success requires a non-null result
    /// with non-null assetBundles and an AssetBundleManager.Initialize call that does not throw.
    /// </summary>
    private IEnumerator LoadAssetBundleManifest()
    {
        using (var benchmark = Benchmark.Start("LoadAssetBundleManifest"))
        {
            AssetBundleManifestDownloader downloader = null;

            bool showingPopup = false;
            downloader = new AssetBundleManifestDownloader(() => {
                if (showingPopup == false)
                {
                    showingPopup = true;
                    // We failed to download the asset bundles, attempt a retry
                    try
                    {
                        // The error code shown is the client type name followed by DEC.GLB0.
                        ScreenManager.Instance.PushScreen<GenericPopupOne>().FillWithErrorCode(AppConfig.GetClientType().ToString() + DEC.GLB0, null, DEC.BRET, () => 
                        {
                            showingPopup = false;
                            Utility.GameFlowHelpers.ResetApp();
                        }, false, false);
                    }
                    catch (System.Exception e)
                    {
                        // Stops an exception raised while showing the popup from escaping the
                        // downloader's failure callback.
                        DebugUtil.DebugLog("<GameLoader> CRITICAL ERROR while failing with downloader...");
                    }
                }
            });

            // Try to download it.
            yield return downloader.Download();

            if (downloader.result != null && downloader.result.assetBundles != null)
            {
                try
                {
                    // Send it to be played with.
                    AssetBundleManager.Instance.Initialize(downloader.result);
                    // Leaving here skips the error handling below and disposes the benchmark.
                    yield break;
                }
                catch (System.Exception e)
                {
                    // A throwing Initialize is logged and then treated as a failed load.
                    Debug.LogException(e);
                }
            }

            // If we didn't succeed in initializing then we need to fail.
            // Alert the user of an issue.
            string errorString = DEC.GBMAN1;
            if (downloader.error != null)
                errorString = downloader.error;
            else if (downloader.result == null)
                errorString = DEC.GBMAN2;
            else if (downloader.result.assetBundles == null)
                errorString = DEC.GBMAN3;

            // The failure popup takes its text from the static
            // AssetBundleManifestDownloader.errorMessage.
            ManifestErrorCallback();
        }
    }

    /// <summary>
    /// Primarily loading interface initialized
    /// </summary>
    private void Initialize()
    {
        // Calling the methods passed to Enqueue only builds their iterators, and their bodies run
        // when the queue iterates them. Arguments such as the user id and the Instance lookups are
        // evaluated right here.
        using(Benchmark.Start("Initialize"))
        {
            // Set the priority context for how we are loading things
            Benchmark.SwitchContext(Benchmark.ProfileContext.FRONTEND);

            // Registered only when absent, so running Initialize again does not register a second
            // ModifierService.
            if (!ServiceLocator.IsRegistered<ModifierService>())
                ServiceLocator.Register<ModifierService>(new ModifierService());

            // NavigatorAnalytics has to be initialized before its performance setting is requested
            // on the next line.
            InitalizeNavAnalytics();
            Singleton<NavigatorAnalytics>.Instance.
                RequestPerformanceSetting(OnDeviceQualityRetrieved, OnDeviceQualityRerievalFailed);
            // Registers the callback that initializes TimeManager and sets isComplete once the
            // queue finishes.
            CallOnComplete(OnGameLoadQueueComplete);

            Enqueue(WaitForLandingScreen(), 2);
            Enqueue(InitializeMiniLoc(), 3);

            // Prepare Leanplum Args
            string userId = BlackcombOnlineManager.Instance.StoredUserId;
            // An empty or null stored id becomes UNINITIALIZED_NEW_USER_ID, which is null.
            userId = string.IsNullOrEmpty(userId) ? GameLoader.UNINITIALIZED_NEW_USER_ID : userId;
            Enqueue(StartAndWaitForLeanPlum(userId), 4);

            // Upload NavAnalytics events
            Enqueue(Singleton<NavigatorAnalytics>.Instance.UploadEventsInner(), 5);
            Enqueue(WaitForConnectionAndDoHealthCheck(), 6);
            Enqueue(CreateBento(), 7);
            Enqueue(WaitForHealthcheck(), 8);
            Enqueue(LoadAssetBundleManifest(), 9);
            Enqueue(InitializeProgressBar(), 10);
            Enqueue(ReadLocalizationFiles(), 11);
            Enqueue(IssueOnboardingBundleDownload(), 12);
            Enqueue(InitializeLocalization(), 13);
            Enqueue(RequestPermissions(), 14); // IOS Calls are slow lets put this before the long wait
            Enqueue(InvokeLoginFlow(), 15);
            Enqueue(InitializeBlackcombAnalytics(), 16);
            Enqueue(LoadTuningData(), 20);
            // The database is initialized and marked for preloading synchronously here, before its
            // BuildDatabase step is queued.
            ScriptableObjectDatabase.Instance.Initialize(TunableScriptableObjectDatabase.Instance);
            ScriptableObjectDatabase.RegisterForPreloading(true);
            Enqueue(ScriptableObjectDatabase.Instance.BuildDatabase(), 22);
            Enqueue(LoadAllTunableScriptableObjects(), 24);
            Enqueue(LoadSimData(), 21);
            Enqueue(BlackcombLoginFlow.Instance.BlackcombStart(), 26);
            Enqueue(ResetSleepSetting(), 29);
            Enqueue(WaitForOnboardinbBundleDownloadToFinish(), 30);
            Enqueue(WaitForMainBundleDownloadToFinish(), 31);
            Enqueue(WaitForCharacterCachePrefill(), 32);

            // Upload any pending analytics events
            StartCoroutine(Singleton<NavigatorAnalytics>.Instance.UploadAllPendingEvents());

            // Call this early
            InitFirstTurnDecider();

            // Marks this instance so a repeated Awake returns early.
            _isInitialized = true;
        }
    }

    private static void InitFirstTurnDecider()
    {
        // Setting this as the default always, will be overridden by challenges for PvE battles
        FirstTurnDecider = new DefaultFirstTurnDecider();
    }

    /// <summary>
    /// TimeManager is initialized before isComplete is set, so code that waits on isComplete finds
    /// it ready.
    /// </summary>
    private void OnGameLoadQueueComplete()
    {
        // Register time manager for after the initialization sets the time correctly
        // Just maintaining legacy init order
        Singleton<TimeManager>.Instance.Initialize();
        
        isComplete = true;
    }

    /// <summary>
    /// Reads Build.VERSION.SDK_INT through JNI and returns true for API level 23 or higher, where
    /// Android grants permissions at runtime; the using block disposes the Java class handle.
    /// </summary>
    private static bool AndroidSDKVersionForPermissions()
    {
        using (AndroidJavaClass androidVersion = new AndroidJavaClass("android.os.Build$VERSION"))
        {
            int androidVersionInt = androidVersion.GetStatic<int>("SDK_INT");
            return androidVersionInt >= 23;
        }
    }

    /// <summary>
    /// Initializes the progress bar. Waits for the Landing Screen to first loaded.
    /// </summary>
    /// <returns>The progress bar.</returns>
    private IEnumerator InitializeProgressBar()
    {
        // Polled each frame because LandingScreen.Instance may not exist yet when this step
        // starts.
        while (LandingScreen.Instance == null)
            yield return null;

        LandingScreen.Instance.InitializeProgressBarDynamic();
        yield return null;
    }

    /// <summary>
    /// Requests any needed permissions from the user during initial loading.
    /// </summary>
    private IEnumerator RequestPermissions()
    {
        // Finishes immediately without requesting anything.
        yield break;
    }

    /// <summary>
    /// HealthCheckFailed is the failure callback, and every button in its popups calls back here to
    /// retry.
    /// </summary>
    private void ServerHealthCheck()
    {
        BlackcombOnlineManager.Instance.CheckServerHealth(HealthCheckFailed);
    }

    /// <summary>
    /// Waits for Leanplum to start, then enables maintenance tracking and runs one maintenance
    /// check. The empty argument does not matter because MaintenanceModeVariableChanged ignores it.
    /// </summary>
    public IEnumerator StartAndWaitForLeanPlum(string userId)
    {
        using (Benchmark.Start("InitializeLeanPlum"))
        {
            // Start LeanPlum!
            yield return BlackcombOnlineManager.Instance.InitializeLeanPlum(userId);
            trackLeanplumChanges = true;
            MaintenanceModeVariableChanged("");
        }
    }

    /// <summary>
    /// The variable name is not used; any change triggers a full maintenance check.
    /// </summary>
    private void MaintenanceModeVariableChanged(string variable)
    {
        CheckMaintenanceMode();
    }

    /// <summary>
    /// bool.TryParse accepts "True" or "false" in any letter case, so "true" shows the popup, while
    /// "1", "yes" or a value that fails to parse leave maintenanceMode false and show nothing.
    /// Confirming the popup resets the app and stops tracking.
    /// </summary>
    private void CheckMaintenanceMode()
    {
        if (trackLeanplumChanges)
        {
            bool maintenanceMode;
            bool.TryParse(LeanplumManager.Instance.GetVariable(AnalyticsConstants.MAINTENANCE_MODE_KEY).valueString,
                out maintenanceMode);

            if (!maintenanceMode) return;
            
            DisplayMaintenanceModePopUp(() => {
                ScreenManager.Instance.DestroyOverride();
                Utility.GameFlowHelpers.ResetApp();
                trackLeanplumChanges = false;
            });
        }
    }

    /// <summary>
    /// Displays the maintenance mode popup for the user
    /// </summary>
    public void DisplayMaintenanceModePopUp(System.Action cb)
    {
        // The time to compare against is the projected server time when one is known, and the
        // device's UtcNow otherwise.
        GenericPopupThree popup = ScreenManager.Instance
                .ShowScreenOverride<GenericPopupThree>();

        DateTime now = BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider
            .ProjectedServerTime.HasValue
                ? BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime.Value
                : DateTime.UtcNow;

        DateTime endTime;
        // A missing or unparsable end time leaves endTime as DateTime.MinValue, which is never
        // later than now, so the generic message is used. A parsed value with no zone is treated
        // as UTC by ToLocalTime.
        DateTime.TryParse(LeanplumManager.Instance.GetVariable(AnalyticsConstants.MAINTENANCE_MODE_END_TIME_KEY).valueString, out endTime);

        string popupMessage;
        if (endTime > now)
        {
            popupMessage = LocManager.Instance.GetSubstitutedLocString(DEC.GLOAD21, new string[] { DEC.GLOAD22 }, new object[] { endTime.ToLocalTime().ToString() }, true);
        }
        else
        {
            popupMessage = LocManager.Instance.GetLocString(DEC.GLOAD13);
        }

        BlackcombTutorialManager tutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
        // An active tutorial is killed before the popup is shown.
        if (tutorialManager.IsTutorialActive)
        {
            tutorialManager.KillTutorial();
        }

        popup.FillTemp(LocManager.Instance.GetLocString(DEC.GLOAD23), popupMessage, true, LocManager.Instance.GetLocString(DEC.GLOAD14), 
            () => {
                cb.Invoke();
            }, false);
        
    }

    private IEnumerator InitializeBlackcombAnalytics()
    {
        using (Benchmark.Start("Analytics"))
        {
			// The SDK version is read through a Java class whose names come from
			// AnalyticsConstants.
			AndroidJavaClass android = new AndroidJavaClass (AnalyticsConstants.ANDROID_JAVA_CONSTANT);
				
			int sdkVersion = android.GetStatic<int>(AnalyticsConstants.ANDROID_SDK_VERSION);
			// Only initializes analytics once across repeated runs.
			if (!BlackcombAnalytics.initialized)
            {
                BlackcombAnalytics.Instance.InitializeAnalytics();
            }
            yield break;
        }
    }

    private void InitalizeNavAnalytics()
    {
        bool networkAccess = true;

        // Navigator analytics is initialized with networkAccess false on every path through this
        // method.
        networkAccess = false;

        if (!NavigatorAnalytics.Instance.initialized)
        {
            NavigatorAnalytics.Instance.Initialize(networkAccess);
        }
    }

    /// <summary>
    /// Waits as long as InitComplete stays false. The health check itself is started earlier by
    /// WaitForConnectionAndDoHealthCheck, and failures are retried through popups while this step
    /// waits.
    /// </summary>
    private IEnumerator WaitForHealthcheck()
    {
        using (Benchmark.Start("HealthCheck"))
        {
            // Wait for health check then proceed forwards.
            IHealthCheckClient healthCheckClient = BlackcombOnlineManager.Instance.Client.HealthcheckClient;
            while (!healthCheckClient.InitComplete)
                yield return null;
        }
    }

    private void HealthCheckFailed(string appCode)
    {
        // Compares the enum name NeedsUpgrade against appCode with an exact, case-sensitive string
        // match.
        if (ClientSupport.NeedsUpgrade.ToString().Equals(appCode))
        {
            string title = DEC.GLOAD15;
            string message = DEC.GLOAD16;
            string okayLoc = DEC.GLOAD2;
            // The unlocalized DEC strings are kept as fallbacks when localization is not ready.
            if (LocManager.Exists && LocManager.Instance.isReady())
            {
                title = LocManager.Instance.GetLocString(DEC.GLOAD17);
                message = LocManager.Instance.GetLocString(DEC.GLOAD18);
                okayLoc = LocManager.Instance.GetLocString(DEC.GLOAD19);
            }

            // A null storeUrls map becomes an empty one, so the lookup below simply finds nothing.
            Dictionary<string, StoreUrlData> allUrlData =
                                BlackcombOnlineManager.Instance.Client.HealthcheckClient.HealthCheck.storeUrls ?? 
                                        new Dictionary<string, StoreUrlData>();

            online.common.ClientType currentClient = AppConfig.GetClientType();

            StoreUrlData currentTypeData;
            allUrlData.TryGetValue(currentClient.ToString(), out currentTypeData);

            // With no entry for this client type, the URL is DEC.BEMPTY, and the button opens a
            // store page only when the URL is non-empty.
            string url = currentTypeData != null ? currentTypeData.storeUrl : DEC.BEMPTY;

            ScreenManager.Instance.PushScreen<GenericPopupOne>().FillTemp(message, okayLoc, () =>
                {
                    if (!string.IsNullOrEmpty(url))
                    {
                        Application.OpenURL(url);
                    }
                    ServerHealthCheck();
                }, false, false, title);
        }
        else
        {
            string title = DEC.GLOAD37;
            string message = DEC.GLOAD38;
            string okayLoc = DEC.GLOAD39;
            if (LocManager.Exists && LocManager.Instance.isReady())
            {
                title = LocManager.Instance.GetLocString(DEC.GLOAD35);
                message = LocManager.Instance.GetLocString(DEC.GLOAD36);
                okayLoc = LocManager.Instance.GetLocString(DEC.GLOAD39);
            }

            // If there is no application code, just retry the health check
            if (string.IsNullOrEmpty(appCode))
            {
                ScreenManager.Instance.PushScreen<GenericPopupThree>().FillTemp(title, message + " - " + _dErr.GetString(DisplayedErrorCodes.DEC.GALO2), true, okayLoc, () =>
                {
                    ServerHealthCheck();
                }, false);
            }
            else
            {
                ApplicationCode code = ApplicationCode.None;
                // Enum.IsDefined with a string matches declared names only, so a numeric appCode
                // such as "5" is not accepted. An unknown code becomes HttpClientError when the
                // device is offline and HttpServerServiceUnavailable otherwise; for example "Foo"
                // while offline shows HttpClientError.
                if (System.Enum.IsDefined(typeof(ApplicationCode), appCode))
                {
                    code = (ApplicationCode) System.Enum.Parse(typeof(ApplicationCode), appCode);
                }
                else
                {
                    if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        code = ApplicationCode.HttpClientError;
                    }
                    else
                    {
                        code = ApplicationCode.HttpServerServiceUnavailable;
                    }
                }
                ScreenManager.Instance.PushScreen<GenericPopupThree>().FillWithErrorCodeStringUnlocalized(code.ToString(), title, message, true, okayLoc, () =>
                {
                    ServerHealthCheck();
                }, false);
            }
        }
    }


    /// <summary>
    /// Later steps such as WaitForConnectionAndDoHealthCheck dereference progressTracker without a
    /// null check, so they rely on this step having finished first.
    /// </summary>
    public IEnumerator WaitForLandingScreen()
    {
        while (LandingScreen.progressTracker == null)
            yield return null;
    }

    public IEnumerator InitializeMiniLoc()
    {
        using(Benchmark.Start("InitializeMiniLoc"))
        {
            // The airlock is disposed once the mini localization file has been processed and
            // LocManager initialized with it, so localized strings are available before the full
            // files load.
            using (ResourceLoader.LoadingAirLock airlock = new ResourceLoader.LoadingAirLock(MINILOC_PATH))
            {
                TextAsset miniLocTextAsset = airlock.GetAsset("mini_localization_english", null) as TextAsset;
                TalviNia.LocManager.Instance.ProcessLocFileOnLoad("mini_localization_english", miniLocTextAsset);
                LocManager.Instance.Initialize();
            }
        }
        yield return null;
    }

    /// <summary>
    /// Rechecks reachability every 2 seconds and shows the popup again only after the previous one
    /// is dismissed. It returns without waiting a frame when the device is already online.
    /// </summary>
    public IEnumerator WaitForConnectionPopup()
    {
        bool showingPopup = false;
        while(Application.internetReachability == NetworkReachability.NotReachable)
        {
            if(showingPopup == false)
            {
                showingPopup = true;
                // Make pop-up
                if (LocManager.Exists && LocManager.Instance.isReady())
                {
                    ScreenManager.Instance.PushScreen<GenericPopupOne>().FillWithErrorCode(_dErr.GetString(DisplayedErrorCodes.DEC.GALO4), DEC.GLOAD27, DEC.GLOAD28, () =>
                    {
                        showingPopup = false;
                    }, false, false);
                }
                else
                {
                    ScreenManager.Instance.PushScreen<GenericPopupOne>().FillTemp(DEC.GLOAD26 + _dErr.GetString(DisplayedErrorCodes.DEC.GALO5), DEC.GLOAD29, () =>
                    {
                        showingPopup = false;
                    }, false, false);
                }
            }
            yield return new WaitForSeconds(2.0f);
        }
    }

    public IEnumerator WaitForConnectionAndDoHealthCheck()
    {
        yield return StartCoroutine(WaitForConnectionPopup());
        ServerHealthCheck();
        // Adds a fixed 0.1 to the static part of the progress bar once the health check has been
        // requested, without waiting for its result.
        LandingScreen.progressTracker.CompleteStaticPortion(0.1f, true);
    }

    /// <summary>
    /// Starts the upload and returns after one frame without waiting for it to finish.
    /// </summary>
    public IEnumerator NavAnUpdatePendingRequests()
    {
        using (Benchmark.Start("NavAnUpdatePendingRequests"))
        {
            StartCoroutine(Singleton<NavigatorAnalytics>.Instance.UploadAllPendingEvents());
        }
        yield return null;
    }

    public IEnumerator LowMemorySystemWarning()
    {
        bool finished = false;
        bool showingPopup = false;
        // Devices that are not low on memory skip the warning entirely.
        if (!Singleton<DeviceQualityManager>.Instance.LowMemoryDevice())
            yield break;

        // showingPopup is never cleared, so one popup is shown, and the loop polls every second
        // until the user confirms it.
        while(!finished)
        {
            if(showingPopup == false)
            {
                showingPopup = true;
                if (LocManager.Exists && LocManager.Instance.isReady())
                {
                    ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(DEC.GLOAD3, DEC.GLOAD31, delegate()
                    {
                        finished = true;
                    }, false, false);
                }
                else
                {
                    ScreenManager.Instance.PushScreen<GenericPopupOne>().FillTemp(DEC.GLOAD24, DEC.GLOAD4, delegate()
                    {
                        finished = true;
                    }, false, false);
                }
            }
            yield return new WaitForSeconds(1.0f);
            
        }
    }

    private IEnumerator CreateBento()
    {
        using (Benchmark.Start("InitializeBento"))
        {
            // Initializes the Bento Service Locators
            GameObject prefab = ResourceLoader.Instance.GetAsset("Shared", "BentoObjects", null) as GameObject;

            BentoObjectLocator objects = prefab.GetComponent<BentoObjectLocator>();

            // Register the 5 Bento services
            ServiceLocator.Register<BentoAccount>(objects.bentoAccount);
            ServiceLocator.Register<BentoAssets>(objects.bentoAssets);
            ServiceLocator.Register<BentoSocial>(objects.bentoSocial);
            ServiceLocator.Register<BentoAnalytics>(objects.bentoAnalytics);
            ServiceLocator.Register<BentoAddonHooks>(objects.bentoAddonHooks);

            // Only the social, account and analytics services are initialized here; assets and
            // addon hooks are only registered.
            ServiceLocator.Get<BentoSocial>().Initialize();
            ServiceLocator.Get<BentoAccount>().Initialize();
            ServiceLocator.Get<BentoAnalytics>().Initialize();

            DisableSocialWrappers();
        }
        yield break;
    }

    private void DisableSocialWrappers()
    {
        // The GameCenter wrapper is marked inactive before removal, so any other reference to it
        // also sees it as disabled.
        if (ServiceLocator.Get<BentoSocial>().activeWrappers.ContainsKey(BentoSocial.WrapperType.GameCenter))
        {
            ServiceLocator.Get<BentoSocial>().activeWrappers[BentoSocial.WrapperType.GameCenter].isActive = false;
            ServiceLocator.Get<BentoSocial>().activeWrappers.Remove(BentoSocial.WrapperType.GameCenter);
        }
    }

    private void ErrorLoadingFilesCallback()
    {
        Debug.LogWarning("The game wants us to show a popup tell people their files didn't load.");
        // Only records the failure and logs a warning; no popup is shown here.
        loadingError = true;
    }

    private IEnumerator ReadLocalizationFiles()
    {
        using (Benchmark.Start("ReadLocalizationFiles"))
        {
            string[] languageCodes = { "english", "french", "italian", "german", "spanish", "japanese" };
            // Spends one frame per language code. With six codes and localization ready, each adds
            // 0.2 / 6, about 0.033, for 0.2 in total; while localization is not ready no progress
            // is added, but the frames still pass.
            foreach (string languageCode in languageCodes)
            {
                if (LocManager.Exists && LocManager.Instance.isReady())
                {
                    LandingScreen.progressTracker.CompleteStaticPortion(0.2f / languageCodes.Length, false);
                }
                yield return null;
            }
        }
    }

    public IEnumerator IssueOnboardingBundleDownload()
    {
        using (Benchmark.Start("IssueOnboardingBundleDownload"))
        {
            // The preloader's coroutine runs on this MonoBehaviour, and the step waits for it to
            // return.
            yield return StartCoroutine(assetBundlePreloader.BackgroundDownloadOnboardingBundles(this));
        }
    }

    public IEnumerator WaitForOnboardinbBundleDownloadToFinish()
    {
        yield return StartCoroutine(assetBundlePreloader.WaitForOnboardingBundleDownloadToFinish(this));
    }

    public IEnumerator WaitForMainBundleDownloadToFinish()
    {
        yield return StartCoroutine(assetBundlePreloader.WaitForMainBundleDownloadToFinish(this));
    }

    public IEnumerator WaitForCharacterCachePrefill()
    {
        // Polled each frame until the preloader reports that the character cache prefill is done.
        while (!assetBundlePreloader.CharacterPrefillComplete)
            yield return null;
    }

    private IEnumerator InitializeLocalization()
    {
        OnScreenDebugLog.Log("Initializing our localization manager or whatever.", OnScreenDebugLog.Channel.Default);

        using (Benchmark.Start("InitializeHere"))
        {
            // Runs LocManager.Initialize again, after InitializeMiniLoc, with the localization
            // files loaded by the earlier steps.
            LocManager.Instance.Initialize();
        }


        yield return new WaitForEndOfFrame();

        // Adds 0.1 to the dynamic part of the progress bar when the tracker exists.
        if (LandingScreen.progressTracker != null)
        {
            LandingScreen.progressTracker.CompleteDynamicPortion(0.1f, false);
        }
    }

    private void LoadingErrorCallback()
    {
    }

    /// <summary>
    /// Fully loads all the data from the asset bundles.
    /// Use this before starting a battle.
    /// </summary>
    /// <returns>The all data.</returns>
    public IEnumerator PreloadDataAll()
    {
        using (Benchmark.Start("PreloadDataAll"))
        {
            Debug.Log("Preloading all the data!");

            // This preload gets called every time we are about to go to a battle.
            // We make sure we are done with the main preloading stuff first.
            while (AssetBundleManager.Instance.loadingStatus != AssetBundleManager.LoadingStatus.Complete)
            {
                yield return null;
            }

            isDataPreloadingComplete = true;
            yield break;
        }
    }


    public bool IsDataPreloading()
    {
        // Returns true until the first PreloadDataAll has finished.
        return !isDataPreloadingComplete;
    }

    private IEnumerator LoadTuningData()
    {
        using (Benchmark.Start("LoadTuningData"))
        {
            var assetBundle = JalleMex.AssetBundleManager.Instance.GetAssetBundle(DEC.BC0, BentoAssets.BASE_ONLINE_TUNING_BUNDLE_ASSETS_KEY);
            // The online tuning bundle is optional: without it only the offline tuning from
            // Resources is applied.
            bool isLoading = assetBundle != null;

            TextAsset tdo = Resources.Load(DEC.CFG360) as TextAsset;
            string offlineTuningString = tdo.text;

            string onlineTuningString = string.Empty;
            if (isLoading)
            {
                onlineTuningString = assetBundle.GetTextAsset(NetworkManager.ONLINE_TUNING_TEXT_ASSET_NAME).text;
                // Online tuning is applied first and the offline tuning second, so the offline
                // update always runs last.
                TuningDataHandler.UpdateAllTuningData(onlineTuningString);

            }
            TuningDataHandler.UpdateAllTuningData(offlineTuningString);

            // Tuning Data get!
            Singleton<TuningDataHandler>.Register<TuningDataHandler>(
                     new TuningDataHandler("Global_TuningData", isLoading, onlineTuningString, offlineTuningString));

            // We don't wait for the update values to finish if it fails.
        }
        yield break;
    }

    /// <summary>
    /// Reads the game's data files, which come in the onboarding bundles, into the data manager.
    /// </summary>
    private IEnumerator LoadSimData()
    {
        using (Benchmark.Start("LoadSimData"))
        {
            // Waits for the asset bundle manager to stop running, so the data files in the
            // onboarding bundles are available before PreloadAll and LoadAll.
            while (AssetBundleManager.Instance.IsRunning())
                yield return null;

            DataManager.PreloadAll();
            DataManager.LoadAll();
        }
    }

    private IEnumerator LoadAllTunableScriptableObjects()
    {
        using (Benchmark.Start("LoadAllScriptableObjects"))
        {
            using (var benchmark = Benchmark.Start("CreateSingletonCharacterActionVisualData"))
            {
                // Load all character scriptable objects
                Singleton<CharacterActionVisualDataManager>.Create();
            }
            // The visual data manager is created first, then the tunable object manifest is
            // registered against the scriptable object database and DataManager.
            TunableScriptableObjectDatabase.Instance.RegisterScriptableObjectManifest(ScriptableObjectDatabase.Instance, DataManager);

            yield break;
        }
    }

    public void RequestCharacterScriptableObjectForUI(CharacterViewModel cvm)
    {
        using (Benchmark.Start("RequestCharacterScriptableObjectForUI"))
        {
            // Preloads the object by name and then detaches it from every model held before. For
            // example, calling with A and then B sets A's object to null and leaves setti holding
            // only B.
            string cSoName = cvm.GetScriptableObjectName();

            Singleton<ScriptableObjectDatabase>.Instance.PreloadScriptableObjectByName(cSoName);

            for (int i = 0; i < setti.Count; ++i)
            {
                setti[i].SetScriptableObject(null);
            }

            setti.Clear();

            setti.Add(cvm);
            cvm.SetScriptableObject((ScriptableObjectDatabase.Instance.GetScriptableObjectByName(cSoName) as CharacterScriptableObject));
        }
    }

    private IEnumerator InvokeLoginFlow()
    {
        OnScreenDebugLog.Log("<Debug> LoginDataPopulate Start", OnScreenDebugLog.Channel.Default);
        using (Benchmark.Start("InvokeLoginFlow"))
        {
            // Login / load data / create default decks / load card defs
            BlackcombLoginFlow.Instance.InitiatiateLoginProcess();
        }

        yield return StartCoroutine(LowMemorySystemWarning());
    }

    private void RegisterServices()
    {
        using(Benchmark.Start("RegisterServices"))
        {
            // FindObjectOfType returns null when no such object is in the scene, and the result is
            // registered as found.
            ServiceLocator.Register<AudioManager>(FindObjectOfType<AudioManager>());
            AudioManager.Instance.Initialize();
            ServiceLocator.Register<BlackMultiplayer>(FindObjectOfType<BlackMultiplayer>());
            ServiceLocator.Register<GARLETOR.SkyNet.SkyNetManager>(FindObjectOfType<GARLETOR.SkyNet.SkyNetManager>());
            ServiceLocator.Register<MatchClientManager>(FindObjectOfType<MatchClientManager>());
            ServiceLocator.Register<DailyChallenges>(new DailyChallenges());
            ServiceLocator.Register<BlackcombInputManager>(new BlackcombInputManager());
            ServiceLocator.Register<APVPMatchManager>(FindObjectOfType<APVPMatchManager>());
            BlackcombTutorialManager tutorialManger = FindObjectOfType<BlackcombTutorialManager>();
            // The tutorial manager is optional; when present, a new daily rewards manager is
            // assigned to it and registered in the same expression.
            if (tutorialManger != null)
            {
                ServiceLocator.Register<BlackcombTutorialManager>(tutorialManger);
                ServiceLocator.Register<BlackcombDailyRewardsManager>(
                    tutorialManger.DailyRewardsManager = new BlackcombDailyRewardsManager());
            }
        }

        // Registered outside the benchmark, using the AudioManager and LocManager instances as
        // they are at this point.
        ServiceLocator.Register<SettingsService>(new SettingsService(AudioManager.Instance, LocManager.Instance));
    }

    public IEnumerator ValidateSimData()
    {
        // Waits one frame and does nothing else.
        yield return null;
    }

    /// <summary>
    /// Restores the device's default sleep setting.
    /// </summary>
    /// <returns>The sleep setting.</returns>
    public IEnumerator ResetSleepSetting()
    {
        // Undoes the NeverSleep setting made in Awake.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        yield return null;
    }

    public bool LeanplumUpdateEnabled()
    {
        return leanplumUpdateEnabled;
    }

    /// <summary>
    /// Set in-game is being played.
    /// </summary>
    /// <param name="weAreInGamePlay">If set to <c>true</c> we are in game play.</param>
    public void SetInGamePlay(bool weAreInGamePlay)
    {
        // Entering gameplay flushes first and then disables periodic flushes; leaving switches the
        // airlocks, re-enables flushes and flushes again. Both directions restart the 30-second
        // timer.
        if (weAreInGamePlay)
        {
            ForcedLeanplumUpdate();
            leanplumUpdateEnabled = false;
            BlackLoadingAirLocks.Instance.SwitchToBattleViaLoading();
        }
        else
        {
            BlackLoadingAirLocks.Instance.SwitchToFrontEndViaLoading();
            leanplumUpdateEnabled = true;
            ForcedLeanplumUpdate();
        }
    }

    private void ForcedLeanplumUpdate()
    {
        // Requires ProjectedServerTime to have a value, because the explicit cast throws
        // InvalidOperationException when it does not.
        lastLeanPlumUpdate = (DateTime)BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime;
        LeanplumManager.Instance.FlushEvents();        
    }

    private void CheckLeanplumUpdate()
    {
        // Skipped until an account manager exists and a projected server time is known, which also
        // guards the cast in ForcedLeanplumUpdate.
        if (!GameAccountManager.Exists || BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider == null ||
                !BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime.HasValue)
        {
            return;
        }
        
        DateTime now = BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime.Value;
        var difference = now - lastLeanPlumUpdate;
        var secondsDiff = difference.TotalSeconds;
        bool shouldBeUpdate = secondsDiff > leanplumUpdateInterval;
        
        // A flush needs Leanplum to exist, more than 30 seconds since the last flush, and gameplay
        // not in progress.
        if (LeanplumManager.Exists && shouldBeUpdate && leanplumUpdateEnabled)
        {
            ForcedLeanplumUpdate();
        }
    }

    /// <summary>
    /// Update loop
    /// </summary>
    public void Update()
    {
        // Runs every frame, and CheckLeanplumUpdate limits the actual flushes.
        CheckLeanplumUpdate();
    }

    public static class SpecialUserIds
    {
        /// <summary>
        /// Equal to long.MinValue.
        /// </summary>
        public const long FTUE_LOADING_FASTPATH_USER = -9223372036854775808L;
    }
}
